/*
 * Web form control that lets a signed-in user manage e-mail subscriptions for the current gallery.
 * A radio list sets the gallery-level subscription type, and a checkbox list shows tracked picture
 * threads that can be unsubscribed one by one or all together. AttachChildControls finds the child
 * controls by IDs kept in view state and wires the button handlers. DataBind fills the lists on
 * the first request only, and each handler updates ThreadTracking and then runs its optional
 * Actions. When no tracked posts remain, UpdatePostList shows the configured placeholder controls
 * and hides the unsubscribe buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Controls
{
	public class EmailSubscriptionsForm : WrappedFormBase
	{		
		RadioButtonList GallerySubscriptionRadioButtonList = null;
        CheckBoxList PostSubscriptionsCheckBoxList = null;
        IButton SaveGallerySubscriptionButton = null;
        IButton UnsubscribeSelectedPostsButton = null;
		IButton UnsubscribeAllPostsButton = null;
        
        /// <summary>
        /// Controls to show when the user tracks no posts, resolved from
        /// NoPostSubscriptionsControlIds.
        /// </summary>
        List<Control> NoPostSubscriptionsControls = null;

		Actions _gallerySubscriptionSavedActions = null;
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Defines the action to take after the gallery subscription is processed successfully"),
		Browsable(false)
		]
		public virtual Actions GallerySubscriptionSavedActions 
		{ 
			get { return _gallerySubscriptionSavedActions; } 
			// Removes the previous Actions control from Controls before adding the new one, so a
			// replaced value does not stay behind as a child. The two properties below follow the
			// same pattern.
			set 
			{ 
				if(_gallerySubscriptionSavedActions != null)
					Controls.Remove(_gallerySubscriptionSavedActions);

				_gallerySubscriptionSavedActions = value; 
				
				if(_gallerySubscriptionSavedActions != null)
					Controls.Add(_gallerySubscriptionSavedActions);
			} 
		}

		Actions _selectedPostsUnsubscribedActions = null;
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Defines the action to take after the selected posts are unsubscribed successfully"),
		Browsable(false)
		]
		public virtual Actions SelectedPostsUnsubscribedActions 
		{ 
			get { return _selectedPostsUnsubscribedActions; } 
			set 
			{ 
				if(_selectedPostsUnsubscribedActions != null)
					Controls.Remove(_selectedPostsUnsubscribedActions);

				_selectedPostsUnsubscribedActions = value; 

				if(_selectedPostsUnsubscribedActions != null)
					Controls.Add(_selectedPostsUnsubscribedActions);
			} 
		}
		
		Actions _allPostsUnsubscribedActions = null;
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Defines the action to take after all posts are unsubscribed successfully"),
		Browsable(false)
		]
		public virtual Actions AllPostsUnsubscribedActions 
		{ 
			get { return _allPostsUnsubscribedActions; } 
			set 
			{ 
				if(_allPostsUnsubscribedActions != null)
					Controls.Remove(_allPostsUnsubscribedActions);

				_allPostsUnsubscribedActions = value; 

				if(_allPostsUnsubscribedActions != null)
					Controls.Add(_allPostsUnsubscribedActions);
			} 
		}

		/// <summary>
		/// The ID properties are stored in view state and read back as an empty string when unset.
		/// </summary>
		public string GallerySubscriptionRadioButtonListId
		{
			get { return (ViewState["GallerySubscriptionRadioButtonListId"] as string) ?? String.Empty; }
			set { ViewState["GallerySubscriptionRadioButtonListId"] = value; }
		}
        
        public string PostSubscriptionsCheckBoxListId
        {
            get { return (ViewState["PostSubscriptionsCheckBoxListId"] as string) ?? String.Empty; }
            set { ViewState["PostSubscriptionsCheckBoxListId"] = value; }
        }
        		
		public string SaveGallerySubscriptionButtonId
		{
			get { return (ViewState["SaveGallerySubscriptionButtonId"] as string) ?? String.Empty; }
			set { ViewState["SaveGallerySubscriptionButtonId"] = value; }
		}

        public string UnsubscribeSelectedPostsButtonId
        {
            get { return (ViewState["UnsubscribeSelectedPostsButtonId"] as string) ?? String.Empty; }
            set { ViewState["UnsubscribeSelectedPostsButtonId"] = value; }
        }
        
        public string UnsubscribeAllPostsButtonId
		{
			get { return (ViewState["UnsubscribeAllPostsButtonId"] as string) ?? String.Empty; }
			set { ViewState["UnsubscribeAllPostsButtonId"] = value; }
		}
     
        /// <summary>
        /// A comma-separated list of control IDs. It is split on commas with no trimming, so each
        /// part must match an ID exactly.
        /// </summary>
        public string NoPostSubscriptionsControlIds
        {
            get { return (ViewState["NoPostSubscriptionsControlIds"] as string) ?? String.Empty; }
            set { ViewState["NoPostSubscriptionsControlIds"] = value; }
        }

        Gallery _gallery = null;
        /// <summary>
        /// The getter resolves the current gallery on first access and caches it. The setter
        /// accepts only a Gallery; anything else, null included, throws InvalidCastException.
        /// </summary>
        public override object DataSource
        {
            get 
            { 
                if(_gallery == null) 
                    _gallery = GalleryControlUtility.Instance().GetCurrentGallery(this);
                return _gallery; 
            }
            set 
            {
                if(value is Gallery)
                    _gallery = value as Gallery;
                else
                    throw new InvalidCastException("DataSource must be a valid Gallery object");
            }
        }

        protected override void AddPropertyControls()
        {
            if(GallerySubscriptionSavedActions != null)
            {
                Controls.Add(GallerySubscriptionSavedActions);
            }

            if(AllPostsUnsubscribedActions != null)
            {
                Controls.Add(AllPostsUnsubscribedActions);
            }

            if(SelectedPostsUnsubscribedActions != null)
            {
                Controls.Add(SelectedPostsUnsubscribedActions);
            }

            base.AddPropertyControls();
        }

		protected override void AttachChildControls()
		{
			GallerySubscriptionRadioButtonList = GalleryControlUtility.Instance().FindControl(this, GallerySubscriptionRadioButtonListId) as RadioButtonList;
            PostSubscriptionsCheckBoxList = GalleryControlUtility.Instance().FindControl(this, PostSubscriptionsCheckBoxListId) as CheckBoxList;

            SaveGallerySubscriptionButton = GalleryControlUtility.Instance().FindButtonControl(this, SaveGallerySubscriptionButtonId);    
            UnsubscribeSelectedPostsButton = GalleryControlUtility.Instance().FindButtonControl(this, UnsubscribeSelectedPostsButtonId);
            UnsubscribeAllPostsButton = GalleryControlUtility.Instance().FindButtonControl(this, UnsubscribeAllPostsButtonId);

            // An empty ID list splits into one empty string. Only IDs that resolve to a control
            // are kept.
            string[] ControlIds = this.NoPostSubscriptionsControlIds.Split(',');
            this.NoPostSubscriptionsControls = new List<Control>();
            if(ControlIds != null && ControlIds.Length > 0)
            {
                foreach(string ControlId in ControlIds)
                {
                    Control Control = GalleryControlUtility.Instance().FindControl(this, ControlId);
                    if(Control != null)
                        this.NoPostSubscriptionsControls.Add(Control);
                }
            }

            // Each list must come with its button: both found or both absent, tested by comparing
            // their null checks. For example, a radio list found while the save button ID is empty
            // throws. The unsubscribe-all button is not paired and may stand alone.
            if((this.GallerySubscriptionRadioButtonList == null) != (this.SaveGallerySubscriptionButton == null))
            {
                throw new InvalidOperationException("GallerySubscriptionRadioButtonListId and SaveGallerySubscriptionButtonId must either both be specified or both be left unspecified");
            }

            if ((this.PostSubscriptionsCheckBoxList == null) != (this.UnsubscribeSelectedPostsButton == null))
            {
                throw new InvalidOperationException("PostSubscriptionCheckBoxListId and UnsubscribeSelectedPostsButtonId must either both be specified or both be left unspecified");
            }

            if(this.SaveGallerySubscriptionButton != null)
            {
                this.SaveGallerySubscriptionButton.Click += new EventHandler(SaveGallerySubscriptionButton_Click);
            }

            if (this.UnsubscribeSelectedPostsButton != null)
            {
                this.UnsubscribeSelectedPostsButton.Click += new EventHandler(UnsubscribeSelectedPostsButton_Click);
            }

            if (this.UnsubscribeAllPostsButton != null)
            {
                this.UnsubscribeAllPostsButton.Click += new EventHandler(UnsubscribeAllPostsButton_Click);
            }
        }

        /// <summary>
        /// Hides the control when no gallery can be resolved. Otherwise it sends anonymous users to
        /// the login page and, on the first request, fills the lists.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            Gallery data = DataSource as Gallery;
            if (data == null)
            {
                AutomatedVisible = false;
                return;
            }

            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (context.User.IsAnonymous)
            {
                // Response.End stops the request here, so nothing below runs for anonymous users.
                this.Context.Response.Redirect(Globals.GetSiteUrls().Login);
                this.Context.Response.End();
            }

            // bind data to post subscription items
            if (this.PostSubscriptionsCheckBoxList != null && !Page.IsPostBack)
            {
                PostSet postSet = GalleryPosts.GetTrackedThreadsByUser(data.SectionID, context.User.UserID);
                this.PostSubscriptionsCheckBoxList.Items.Clear();
                foreach (GalleryPost post in postSet.Posts)
                {
                    this.PostSubscriptionsCheckBoxList.Items.Add(new ListItem(String.Format("<a href=\"{0}\">{1}</a>", GalleryUrls.Instance().ViewPicture(data.ApplicationKey, post), Globals.HtmlEncode(post.Subject)), post.ThreadID.ToString()));
                }
            
                UpdatePostList();
            }

            // bind data to gallery subscription options
            if (this.GallerySubscriptionRadioButtonList != null && !Page.IsPostBack)
            {
                this.GallerySubscriptionRadioButtonList.Items.Clear();

                // The item values are the enum names, which lets the save handler turn the
                // selection back into an EmailSubscriptionType with Enum.Parse.
                this.GallerySubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Gallery_Email_Never"), EmailSubscriptionType.Never.ToString()));
                this.GallerySubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Gallery_Email_NewPosts"), EmailSubscriptionType.Instant.ToString()));
                this.GallerySubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Gallery_Email_NewPostsandComments"), EmailSubscriptionType.TrackReplies.ToString()));

                EmailSubscriptionType Subscription = ThreadTracking.GetSectionSubscriptionType(data.SectionID, context.User.UserID);

                // Preselects the user's current subscription type. If it matches none of the three
                // values, nothing is selected.
                ListItem Selection = this.GallerySubscriptionRadioButtonList.Items.FindByValue(Subscription.ToString());
                if (Selection != null)
                {
                    Selection.Selected = true;
                }
            }
        }

        /// <summary>
        /// Acts only when the checkbox list exists and is empty. It shows the placeholder controls
        /// and hides both unsubscribe buttons; it does not make them visible again.
        /// </summary>
        private void UpdatePostList()
        {
            if (this.PostSubscriptionsCheckBoxList != null && this.PostSubscriptionsCheckBoxList.Items.Count == 0)
            {
                foreach (Control Control in this.NoPostSubscriptionsControls)
                {
                    Control.Visible = true;
                }

                if (this.UnsubscribeAllPostsButton != null)
                    this.UnsubscribeAllPostsButton.Visible = false;
                if (this.UnsubscribeSelectedPostsButton != null)
                    this.UnsubscribeSelectedPostsButton.Visible = false;
            }
        }

        /// <summary>
        /// All three handlers return early if the button causes validation and the page is invalid,
        /// if the form's own IsValid fails, or if no current gallery is found.
        /// </summary>
        private void UnsubscribeAllPostsButton_Click(object sender, EventArgs e)
        {
            if (this.UnsubscribeAllPostsButton.CausesValidation && !this.Page.IsValid)
                return;

            if (!this.IsValid())
                return;

            Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (g == null)
                return;

            // Runs when there is no checkbox list, since the all-posts button can exist alone, or
            // when the list still has items. RemoveThreadTracking clears the user's tracking for
            // the whole section, then the list is emptied and refreshed. If the list exists but is
            // already empty, nothing happens and the actions do not run.
            if (this.PostSubscriptionsCheckBoxList == null || this.PostSubscriptionsCheckBoxList.Items.Count > 0)
            {
                ThreadTracking.RemoveThreadTracking(g.SectionID, context.User.UserID);
                if (this.PostSubscriptionsCheckBoxList != null)
                {
                    this.PostSubscriptionsCheckBoxList.Items.Clear();
                }

                UpdatePostList();

                if (AllPostsUnsubscribedActions != null)
                {
                    AllPostsUnsubscribedActions.Execute(this, g);
                }
            }
        }

        private void UnsubscribeSelectedPostsButton_Click(object sender, EventArgs e)
        {
            if (this.UnsubscribeSelectedPostsButton.CausesValidation && !this.Page.IsValid)
                return;

            if (!this.IsValid())
                return;

            Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (g == null)
                return;

            if (this.PostSubscriptionsCheckBoxList != null && this.PostSubscriptionsCheckBoxList.Items.Count > 0)
            {
                // Walks the items backwards so that removing one does not shift the indices still
                // to be visited. For example, with items 0 to 2, removing item 2 leaves 1 and 0 in
                // place. Each selected item's thread ID goes to ReverseThreadTrackingOptions for
                // the current user.
                for (int i = this.PostSubscriptionsCheckBoxList.Items.Count - 1; i >= 0; i--)
                {
                    ListItem Item = this.PostSubscriptionsCheckBoxList.Items[i];
                    if (Item.Selected)
                    {
                        ThreadTracking.ReverseThreadTrackingOptions(int.Parse(Item.Value), context.User.UserID);
                        this.PostSubscriptionsCheckBoxList.Items.Remove(Item);
                    }
                }

                // The list may now be empty, so the placeholders and buttons are updated before
                // the actions run.
                UpdatePostList();

                if (SelectedPostsUnsubscribedActions != null)
                {
                    SelectedPostsUnsubscribedActions.Execute(this, g);
                }
            }
        }

        private void SaveGallerySubscriptionButton_Click(object sender, EventArgs e)
        {
            if (this.SaveGallerySubscriptionButton.CausesValidation && !this.Page.IsValid)
                return;

            if (!this.IsValid())
                return;

            Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (g == null)
                return;

            if (this.GallerySubscriptionRadioButtonList != null)
            {
                // SelectedValue holds one of the enum names that DataBind wrote, which Enum.Parse
                // turns back into the subscription type stored for this section and user.
                EmailSubscriptionType Subscription = (EmailSubscriptionType)Enum.Parse(typeof(EmailSubscriptionType), this.GallerySubscriptionRadioButtonList.SelectedValue);
                ThreadTracking.SetSectionSubscriptionType(g.SectionID, context.User.UserID, Subscription);
            }
            
            // Runs whenever the handler gets this far, after the subscription has been saved.
            if (this.GallerySubscriptionSavedActions != null)
            {
                this.GallerySubscriptionSavedActions.Execute(this, g);
            }
        }
    }
}
