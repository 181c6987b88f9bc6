/*
 * Lets a signed-in user manage email subscriptions for one weblog: a blog-wide notification level
 * chosen in a radio list, and the individual posts they track, shown in a check list that can be
 * unsubscribed in part or in whole. AttachChildControls locates the child controls through the ID
 * properties and wires their buttons. DataBind then hides the form when no weblog resolves,
 * redirects anonymous users to the login page, and fills both lists only on the first request.
 * Each click handler validates, resolves the weblog and user again, calls ThreadTracking,
 * refreshes the empty-list state through UpdatePostList and runs its matching Actions with the
 * weblog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CommunityServer.Blogs.Components;
using System.Web;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Blogs.Controls
{
	public class EmailSubscriptionsForm : WrappedFormBase
	{
		#region Private Properties

		/// <summary>
		/// The RadioButtonList control that determines the posts to subscribe to
		/// </summary>
		private RadioButtonList WeblogSubscriptionRadioButtonList = null;

		/// <summary>
		/// The CheckBoxList that lists all the posts that the user is currently subscribed to
		/// </summary>
		private CheckBoxList PostSubscriptionsCheckBoxList = null;

		/// <summary>
		/// The button that saves the weblog subscription setting
		/// </summary>
		private IButton SaveWeblogSubscriptionButton = null;

		/// <summary>
		/// The button that unsubscribed selected posts
		/// </summary>
		private IButton UnsubscribeSelectedPostsButton = null;

		/// <summary>
		/// The button the unsubscribes all posts
		/// </summary>
		private IButton UnsubscribeAllPostsButton = null;

		/// <summary>
		/// A list of controls that should be made visible if there are no post subscriptions to manage
		/// </summary>
		private List<Control> NoPostSubscriptionsControls = null;

		/// <summary>
		/// Actions executed after the subscription change is completed
		/// </summary>
		private Actions _weblogSubscriptionSavedActions = null;

		/// <summary>
		/// Actions executed when the selected posts are unsubscribed
		/// </summary>
		private Actions _selectedPostsUnsubscribedActions = null;

		/// <summary>
		/// Actions executed when all posts are unsubscribed
		/// </summary>
		private Actions _allPostsUnsubscribedActions = null;

		/// <summary>
		/// Cached weblog behind DataSource; it stays null until the getter resolves the current
		/// weblog or a caller assigns one.
		/// </summary>
		private Weblog _blog = null;

		#endregion

		/// <summary>
		/// Actions executed after the subscription change is completed
		/// </summary>
		[
		Browsable(false),
		DefaultValue(null),
		Description("Defines the action to take after the blog subscription is processed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Actions WeblogSubscriptionSavedActions
		{
			get { return _weblogSubscriptionSavedActions; }
			// The setter keeps Controls in step: it removes the old Actions instance before adding
			// the new one, and null only removes it.
			set
			{
				if (_weblogSubscriptionSavedActions != null) Controls.Remove(_weblogSubscriptionSavedActions);
				_weblogSubscriptionSavedActions = value;
				if (_weblogSubscriptionSavedActions != null) Controls.Add(_weblogSubscriptionSavedActions);
			}
		}

		/// <summary>
		/// Actions executed when the selected posts are unsubscribed
		/// </summary>
		[
		Browsable(false),
		DefaultValue(null),
		Description("Defines the action to take after the selected posts are unsubscribed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Actions SelectedPostsUnsubscribedActions
		{
			get { return _selectedPostsUnsubscribedActions; }
			// Same remove-then-add handling as WeblogSubscriptionSavedActions.
			set
			{
				if (_selectedPostsUnsubscribedActions != null) Controls.Remove(_selectedPostsUnsubscribedActions);
				_selectedPostsUnsubscribedActions = value;
				if (_selectedPostsUnsubscribedActions != null) Controls.Add(_selectedPostsUnsubscribedActions);
			}
		}

		/// <summary>
		/// Actions executed when all posts are unsubscribed
		/// </summary>
		[
		Browsable(false),
		DefaultValue(null),
		Description("Defines the action to take after all posts are unsubscribed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Actions AllPostsUnsubscribedActions
		{
			get { return _allPostsUnsubscribedActions; }
			// Same remove-then-add handling as WeblogSubscriptionSavedActions.
			set
			{
				if (_allPostsUnsubscribedActions != null) Controls.Remove(_allPostsUnsubscribedActions);
				_allPostsUnsubscribedActions = value;
				if (_allPostsUnsubscribedActions != null) Controls.Add(_allPostsUnsubscribedActions);
			}
		}

		/// <summary>
		/// The control IDs are kept in ViewState and read back as an empty string when unset.
		/// AttachChildControls resolves each one, and an ID that does not resolve leaves its
		/// control field null.
		/// </summary>
		public string WeblogSubscriptionRadioButtonListId
		{
			get { return ViewState["WeblogSubscriptionRadioButtonListId"] as string ?? string.Empty; }
			set { ViewState["WeblogSubscriptionRadioButtonListId"] = value; }
		}

		public string PostSubscriptionsCheckBoxListId
		{
			get { return ViewState["PostSubscriptionsCheckBoxListId"] as string ?? string.Empty; }
			set { ViewState["PostSubscriptionsCheckBoxListId"] = value; }
		}

		public string SaveWeblogSubscriptionButtonId
		{
			get { return ViewState["SaveWeblogSubscriptionButtonId"] as string ?? string.Empty; }
			set { ViewState["SaveWeblogSubscriptionButtonId"] = value; }
		}

		public string UnsubscribeSelectedPostsButtonId
		{
			get { return ViewState["UnsubscribeSelectedPostsButtonId"] as string ?? string.Empty; }
			set { ViewState["UnsubscribeSelectedPostsButtonId"] = value; }
		}

		public string UnsubscribeAllPostsButtonId
		{
			get { return ViewState["UnsubscribeAllPostsButtonId"] as string ?? string.Empty; }
			set { ViewState["UnsubscribeAllPostsButtonId"] = value; }
		}

		/// <summary>
		/// Comma-separated IDs, for example "NoSubsLabel,NoSubsPanel". The parts are not trimmed,
		/// so a space after a comma becomes part of the next ID.
		/// </summary>
		public string NoPostSubscriptionsControlIds
		{
			get { return ViewState["NoPostSubscriptionsControlIds"] as string ?? string.Empty; }
			set { ViewState["NoPostSubscriptionsControlIds"] = value; }
		}

		public override object DataSource
		{
			// Resolves the current weblog once and caches it in _blog.
			get {
				if (_blog == null)
					_blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
				return _blog;
			}
			set
			{
				// Any value that is not a Weblog, null included, is rejected with
				// InvalidCastException.
				if (value is Weblog)
					_blog = value as Weblog;
				else throw new InvalidCastException("DataSource must be a valid Weblog object");
			}
		}


		protected override void AddPropertyControls()
		{
			// Adds each configured Actions instance to Controls before calling the base
			// implementation.
			if (WeblogSubscriptionSavedActions != null) Controls.Add(WeblogSubscriptionSavedActions);
			if (AllPostsUnsubscribedActions != null) Controls.Add(AllPostsUnsubscribedActions);
			if (SelectedPostsUnsubscribedActions != null) Controls.Add(SelectedPostsUnsubscribedActions);
			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			// The lists are matched by type with as, so an ID that points at a control of another
			// type leaves the field null, just like a missing ID.
			WeblogSubscriptionRadioButtonList = WeblogControlUtility.Instance().FindControl(this, WeblogSubscriptionRadioButtonListId) as RadioButtonList;
			PostSubscriptionsCheckBoxList = WeblogControlUtility.Instance().FindControl(this, PostSubscriptionsCheckBoxListId) as CheckBoxList;
			SaveWeblogSubscriptionButton = WeblogControlUtility.Instance().FindButtonControl(this, SaveWeblogSubscriptionButtonId);
			UnsubscribeSelectedPostsButton = WeblogControlUtility.Instance().FindButtonControl(this, UnsubscribeSelectedPostsButtonId);
			UnsubscribeAllPostsButton = WeblogControlUtility.Instance().FindButtonControl(this, UnsubscribeAllPostsButtonId);
			// Split never returns null, and an empty string yields one empty element, so the guard
			// below always passes. Lookups that return null are skipped.
			string[] controlIds = NoPostSubscriptionsControlIds.Split(',');
			NoPostSubscriptionsControls = new List<Control>();
			if (controlIds != null && controlIds.Length > 0)
			{
				foreach (string cid in controlIds)
				{
					Control c = WeblogControlUtility.Instance().FindControl(this, cid);
					if (c != null)
						NoPostSubscriptionsControls.Add(c);
				}
			}

			// Each selector must come with its button. A radio list without a save button, a check
			// list without an unsubscribe-selected button, or the reverse of either, throws here.
			// The unsubscribe-all button has no partner and may stand alone.
			if ((WeblogSubscriptionRadioButtonList != null) != (SaveWeblogSubscriptionButton != null))
				throw new InvalidOperationException("WeblogSubscriptionRadioButtonListId and SaveWeblogSubscriptionButtonId must either both be specified or both be left unspecified");

			if ((PostSubscriptionsCheckBoxList != null) != (UnsubscribeSelectedPostsButton != null))
				throw new InvalidOperationException("PostSubscriptionCheckBoxListId and UnsubscribeSelectedPostsButtonId must either both be specified or both be left unspecified");

			// Only buttons that resolved get handlers, so a part left unspecified simply has no
			// behaviour.
			if (SaveWeblogSubscriptionButton != null)
				SaveWeblogSubscriptionButton.Click += new EventHandler(SaveWeblogSubscriptionButton_Click);
			if (UnsubscribeSelectedPostsButton != null)
				UnsubscribeSelectedPostsButton.Click += new EventHandler(UnsubscribeSelectedPostsButton_Click);
			if (UnsubscribeAllPostsButton != null)
				UnsubscribeAllPostsButton.Click += new EventHandler(UnsubscribeAllPostsButton_Click);
		}

		public override void DataBind()
		{
			base.DataBind();

			// With no weblog, the whole form is hidden and nothing else is bound.
			Weblog blog = DataSource as Weblog;
			if (blog == null)
			{
				AutomatedVisible = false;
				return;
			}

			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			// Make sure user is logged in
			if (csContext.User.IsAnonymous)
			{
				// Response.End stops the request here, so the rest of DataBind runs only for
				// signed-in users.
				Context.Response.Redirect(Globals.GetSiteUrls().Login);
				Context.Response.End();
			}

			// The lists are filled only on the first request; on postbacks, the items restored by
			// the list controls are kept as they are.
			if (PostSubscriptionsCheckBoxList != null && !Page.IsPostBack)
			{

				PostSet subscribedThreads = WeblogPosts.GetTrackedThreadsByUser(blog.SectionID, csContext.User.UserID);
				PostSubscriptionsCheckBoxList.Items.Clear();
				foreach (WeblogPost post in subscribedThreads.Posts)
				{
					// The item text is a link to the post, with the URL attribute-encoded and the
					// subject HTML-encoded. The value is the thread ID that
					// UnsubscribeSelectedPostsButton_Click parses back.
					PostSubscriptionsCheckBoxList.Items.Add(new ListItem(string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(BlogUrls.Instance().Post(post)), HttpUtility.HtmlEncode(post.Subject)), post.ThreadID.ToString()));
				}
				// Called right after filling, so an empty result shows the no-subscription
				// controls at once.
				UpdatePostList();
			}

			if (WeblogSubscriptionRadioButtonList != null && !Page.IsPostBack)
			{
				WeblogSubscriptionRadioButtonList.Items.Clear();
				// The item values are EmailSubscriptionType names, which
				// SaveWeblogSubscriptionButton_Click turns back into the enum with Enum.Parse.
				WeblogSubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Weblog_Email_Never"), EmailSubscriptionType.None.ToString()));
				WeblogSubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Weblog_Email_NewPosts"), EmailSubscriptionType.NewThreads.ToString()));
				WeblogSubscriptionRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("Weblog_Email_NewPostsandComments"), EmailSubscriptionType.NewAndRepliedThreads.ToString()));
				EmailSubscriptionType subType = ThreadTracking.GetSectionSubscriptionType(blog.SectionID, csContext.User.UserID);
				// The user's stored level is preselected; if it matches none of the three values,
				// no item is selected.
				ListItem li = WeblogSubscriptionRadioButtonList.Items.FindByValue(subType.ToString());
				if (li != null)
					li.Selected = true;
			}
		}

		/// <summary>
		/// Acts only when the check list exists and is empty: it shows every no-subscription
		/// control and hides both unsubscribe buttons. It never reverses these changes, so when
		/// items are present, visibility is left as set elsewhere.
		/// </summary>
		private void UpdatePostList()
		{
			if (PostSubscriptionsCheckBoxList != null && PostSubscriptionsCheckBoxList.Items.Count == 0)
			{
				foreach (Control c in NoPostSubscriptionsControls)
				{
					c.Visible = true;
				}
				if (UnsubscribeAllPostsButton != null)
					UnsubscribeAllPostsButton.Visible = false;
				if (UnsubscribeSelectedPostsButton != null)
					UnsubscribeSelectedPostsButton.Visible = false;
			}
		}
		/// <summary>
		/// Like the other handlers, this re-resolves the weblog from the current context instead of
		/// reading DataSource, and it returns without action when validation fails or no weblog is
		/// found.
		/// </summary>
		void UnsubscribeAllPostsButton_Click(object sender, EventArgs e)
		{
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			if (((UnsubscribeAllPostsButton.CausesValidation && !Page.IsValid) || !IsValid()) || (blog == null))
				return;
			// Runs when there is no check list to consult or when the list still has items. With
			// an empty list, the click does nothing and its Actions do not run.
			if (PostSubscriptionsCheckBoxList == null || PostSubscriptionsCheckBoxList.Items.Count > 0)
			{
				// Removes all thread tracking for this weblog's section and user in one call, not
				// only the posts that are listed.
				ThreadTracking.RemoveThreadTracking(blog.SectionID, csContext.User.UserID);
				if (PostSubscriptionsCheckBoxList != null)
					PostSubscriptionsCheckBoxList.Items.Clear();
				UpdatePostList();
				if (AllPostsUnsubscribedActions != null)
				{
					AllPostsUnsubscribedActions.Execute(this, blog);
				}
			}
		}

		void UnsubscribeSelectedPostsButton_Click(object sender, EventArgs e)
		{
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			if (((UnsubscribeSelectedPostsButton.CausesValidation && !Page.IsValid) || !IsValid()) || (blog == null))
				return;
			// Needs a check list with at least one item; otherwise the click does nothing.
			if (PostSubscriptionsCheckBoxList != null && PostSubscriptionsCheckBoxList.Items.Count > 0)
			{
				// Walks backwards so that removing an item does not shift the indices still to be
				// visited. For example, with items 0, 1 and 2 where 0 and 2 are checked: i=2
				// removes the last item, i=1 is kept and i=0 removes the first, leaving the former
				// item 1.
				for (int i = PostSubscriptionsCheckBoxList.Items.Count - 1; i >= 0; i--)
				{
					ListItem li = PostSubscriptionsCheckBoxList.Items[i];
					if (li.Selected)
					{
						// The value is the ThreadID stored in DataBind; int.Parse turns it back
						// into the ID passed to ThreadTracking.
						ThreadTracking.ReverseThreadTrackingOptions(int.Parse(li.Value), csContext.User.UserID);
						PostSubscriptionsCheckBoxList.Items.Remove(li);
					}
				}
				UpdatePostList();
				// The Actions run even when no item was checked, as long as the list had items.
				if (SelectedPostsUnsubscribedActions != null)
				{
					SelectedPostsUnsubscribedActions.Execute(this, blog);
				}
			}
		}

		void SaveWeblogSubscriptionButton_Click(object sender, EventArgs e)
		{
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			if (((SaveWeblogSubscriptionButton.CausesValidation && !Page.IsValid) || !IsValid()) || (blog == null))
				return;

			if (WeblogSubscriptionRadioButtonList != null)
			{
				// SelectedValue is one of the enum names written in DataBind, parsed back into the
				// subscription level that is stored for this section and user.
				EmailSubscriptionType subType = (EmailSubscriptionType)Enum.Parse(typeof(EmailSubscriptionType), WeblogSubscriptionRadioButtonList.SelectedValue);
				ThreadTracking.SetSectionSubscriptionType(blog.SectionID, csContext.User.UserID, subType);
			}

			if (WeblogSubscriptionSavedActions != null)
			{
				WeblogSubscriptionSavedActions.Execute(this, blog);
			}
		}
	}
}
