/*
 * Drives the control panel form that creates or edits a blog post or article. On the first request
 * Bind fills the form from the post named by the context's post ID, or from the weblog's defaults
 * when there is none. On postback one of three buttons checks the page validators and every
 * registered subform, then GetPostFromForm builds a WeblogPost from the form and SavePost stores
 * it. The cached _post field is shared: GetPostFromForm replaces it with a reloaded or new post,
 * so the save path works on that object. Subforms are bound in Bind, validated before a save, and
 * handed the post before and after the commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using Valbeto.Glow;
using DropDownList = System.Web.UI.WebControls.DropDownList;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using PostConfigHelper = CommunityServer.Blogs.Components.PostConfigHelper;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;
using PostAttachmentMetaData = CommunityServer.Components.PostAttachment;

namespace CommunityServer.ControlPanel.Blogs
{
	/// <summary>
	/// Implements IDataItemsContainer so hosted subforms can read the current weblog or post from
	/// this control.
	/// </summary>
	public class CreateEditBlogPost : BaseBlogControl, IDataItemsContainer
    {
        #region Generated fields
		protected TabbedPanes EditorTabs;
		protected ResourceControl Message;
        protected ResourceLinkButton PostButton;
		protected ResourceLinkButton SaveButton;
		protected ResourceLinkButton SaveEditButton;
		protected Literal PreviewTitle;
		protected Literal PreviewBody;
		protected HtmlGenericControl ErrorPanel;
		protected HtmlGenericControl Post;
        protected HtmlGenericControl Preview;
        protected TextBox PostSubject;
        protected CommunityServer.Controls.Editor PostBody;
        protected TextBox postName;
        protected TextBox postExcerpt;
		protected RegularExpressionValidator vRegexPostName;
        protected RequiredFieldValidator postSubjectValidator;
        protected RequiredFieldValidator postBodyValidator;
		protected ValidationSummary valSummary;
		protected CommentModerationDropDownList ModerationDDL;
		protected TextBox postDate;
		protected Label DateError;
		protected DateTimeSelector DatePicker;
		protected DropDownRange HourPicker;
		protected DropDownRange MinutePicker;
		protected DropDownList AMPM;
		protected HtmlInputHidden ServeruploadtempID;
		protected HtmlInputHidden Serverfriendlyfilename;
		protected Label serverfilename;
		protected Control RemoveAttachment;
		protected FeedbackNotificationDropDownList NotificationType;
		protected HtmlTableRow CrossPostingRow;
		protected TextBox VideoUrl;
		protected TextBox VideoImageUrl;
		protected TextBox VideoDuration;
		protected TextBox VideoWidth;
		protected TextBox VideoHeight;
		protected TagEditor Tags;
		protected HtmlContainerControl DefaultTagsContainer;
		protected Literal DefaultTags;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected Script Script1;
        protected InkWebControl inkWeb;
        protected Script Script2;
        protected HtmlGenericControl ButtonSet;
        protected CheckBox EnableInk;
        #endregion

        #region Member Variables
        /// <summary>
        /// Captured once when the control is constructed, so every member works against the same
        /// request context.
        /// </summary>
        protected CSContext context = CSContext.Current;
        /// <summary>
        /// Pane indexes into EditorTabs.Panes; Bind hides each pane when the matching permission or
        /// setting is off.
        /// </summary>
        protected readonly int attachTabIndex = 1;
        protected readonly int inkTabIndex = 3;
        protected readonly int videoTabIndex = 2;

        /// <summary>
        /// Subforms that are attached. (Need to be validated during save, applied during applychanges).
        /// </summary>
        private List<WrappedSubFormBase> _subForms;

        /// <summary>
        /// Backing field for CurrentWeblogPost; it stays null while a new post is being created.
        /// </summary>
        private WeblogPost _post;
        #endregion

        #region IDataItemContainer Members
        /// <summary>
        /// Checks the weblog first, then the post. For example, GetDataItem&lt;WeblogPost&gt;()
        /// returns the post, or null when creating a post.
        /// </summary>
        public T GetDataItem<T>() where T : class
        {
            if (CurrentWeblog is T)
                return CurrentWeblog as T;

            if (CurrentWeblogPost is T)
                return CurrentWeblogPost as T;

            return null;
        }

        /// <summary>The weblog and the post, for the subforms that read IDataItemsContainer.</summary>
        public object[] DataItems
        {
            // A new array on each call; its second element is null when no post ID is in the
            // context.
            get { return new object[] { CurrentWeblog, CurrentWeblogPost }; }
        }

        #endregion

        #region SubForm Methods

        /// <summary>
        /// Created lazily, so a control without subforms never allocates the list.
        /// </summary>
        private List<WrappedSubFormBase> SubForms
        {
            get
            {
                if (_subForms == null)
                    _subForms = new List<WrappedSubFormBase>();
                return _subForms;
            }
        }

        /// <summary>
        /// The Contains check ignores a subform that is already registered. Registration order is
        /// the order used for validation and for both apply steps.
        /// </summary>
        public void AddSubForm(WrappedSubFormBase subForm)
        {
            if (!SubForms.Contains(subForm))
            {
                subForm.HostForm = this;
                SubForms.Add(subForm);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True when the user may either create or delete attachments on this weblog; either right
        /// shows the attachments tab.
        /// </summary>
        protected bool EnableAttachments
		{
			get
			{
				return Permissions.ValidatePermissions(CurrentWeblog, Permission.CreateAttachments, context.User) ||
					   Permissions.ValidatePermissions(CurrentWeblog, Permission.DeleteAttachments, context.User);
			}
		}

		/// <summary>
		/// All three must hold: ink enabled for the site, enabled for the user, and the CreateInk
		/// permission on this weblog.
		/// </summary>
		protected bool EnableInkSupport
		{
			get
			{
                return context.SiteSettings.EnableInk 
                    && context.User.EnableInk
                    && Permissions.ValidatePermissions(CurrentWeblog, Permission.CreateInk, context.User);
			}
		}

		protected bool EnableVideos
		{
			get
			{
				return Permissions.ValidatePermissions(CurrentWeblog, Permission.CreateVideos, context.User);
			}
		}
        #endregion

        #region OnInit

        /// <summary>
        /// Click handlers are attached through a LinkButton cast, and Page_Load is hooked to the
        /// Load event instead of overriding OnLoad.
        /// </summary>
        protected override void OnInit(EventArgs e)
		{
			((LinkButton) PostButton).Click += new System.EventHandler(this.PostButton_Click);
			((LinkButton) SaveButton).Click += new System.EventHandler(this.SaveButton_Click);
			((LinkButton) SaveEditButton).Click += new System.EventHandler(this.SaveEditButton_Click);
			this.Load += new EventHandler(Page_Load);

			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
            AjaxManager.Register(this, "CreateEditBlogPost");

            // Tell the editor that this is an "Editor" page.
            PanelPage.IsInEdit = true;

            CSConfirmationPage.RegisterControlForByPass(PostButton);
            CSConfirmationPage.RegisterControlForByPass(SaveButton);
            CSConfirmationPage.RegisterControlForByPass(SaveEditButton);

            if (EnableInk != null)
                EnableInk.Text = ResourceManager.GetString("CP_Blogs_CreateEditBlogPost_EnableInk");

            // Binds only on the first request; on postback the controls keep the user's edits, and
            // rebinding would overwrite them.
            if (!Page.IsPostBack)
				this.Bind();
		}

        #endregion

        #region Private/Reused Methods

        /// <summary>
        /// Loads lazily, and only when the context's post ID is positive; otherwise it returns
        /// null, meaning a new post. The setter lets GetPostFromForm swap in the object that will
        /// be saved.
        /// </summary>
        protected WeblogPost CurrentWeblogPost
        {
            get
            {
                if (_post == null && context.PostID > 0)
                    _post = WeblogPosts.GetPost(context.PostID, true, false, false);

                return _post;
            }
            set
            {
                _post = value;
            }
        }

        private void Bind()
		{
			// Pane visibility is set on every first load from the current user's permissions.
			EditorTabs.Panes[attachTabIndex].Visible = EnableAttachments;

			if (EnableInkSupport)
			{
				this.inkWeb.Enabled = true;
				this.inkWeb.RegisterLinkButton(PostButton);
			}
			else
			{
				this.inkWeb.Enabled = false;
			}

			// Reads inkWeb.Enabled, so it must run after the ink branch above has set it.
			EditorTabs.Panes[inkTabIndex].Visible = this.inkWeb.Enabled;
			CrossPostingRow.Visible = WeblogConfiguration.Instance().EnableCrossPosting;

            // Setup any expressions and validation summary items
            vRegexPostName.ValidationExpression = WeblogPosts.PostNamePattern;
            vRegexPostName.ErrorMessage = ResourceManager.GetString("Weblog_CreateEditBlogPost_PostNameRegexValidator");
            postSubjectValidator.ErrorMessage = ResourceManager.GetString("Weblog_CreateEditBlogPost_TitleValidator");
            postBodyValidator.ErrorMessage = ResourceManager.GetString("Weblog_CreateEditBlogPost_BodyValidator");
            valSummary.HeaderText = ResourceManager.GetString("Weblog_CreateEditBlogPost_ValidatorSummary");

            EditorTabs.Panes[(int) videoTabIndex].Visible = EnableVideos;
			// With a single owner, SetYesNo hides the notify-all-owners row.
			bool hasMultipleOwners = CurrentWeblog.OwnerArray.Length > 1;

			if (CurrentWeblogPost != null)
			{
				// Load the Ink
				if (CurrentWeblogPost.HasInk && this.inkWeb.Enabled)
				{
					// A missing ink record leaves the ink editor empty instead of failing the
					// load.
					InkData ink = Ink.Get(CurrentWeblogPost.InkID);
					if (ink != null)
						this.inkWeb.InkData = ink.InkString;
				}

				PopulateCategories(CurrentWeblogPost.BlogPostType);
				// The stored subject is HTML-decoded for display in the text box.
				PostSubject.Text = Server.HtmlDecode(CurrentWeblogPost.Subject);
				PostBody.Text = CurrentWeblogPost.Body;
                postExcerpt.Text = CurrentWeblogPost.Excerpt;
				ModerationDDL.Items.FindByValue( CurrentWeblogPost.ModerationType.ToString() ).Selected = true;
				postName.Text = CurrentWeblogPost.Name;
				// The post date is stored in server time and shown in the user's time;
				// GetPostFromForm converts it back.
				SetDate( UserTime.ConvertToUserTime( CurrentWeblogPost.PostDate ) );
				NotificationType.SelectedValue = CurrentWeblogPost.FeedbackNotificationType;

                VideoUrl.Text = CurrentWeblogPost.VideoUrl;
                VideoImageUrl.Text = CurrentWeblogPost.VideoImageUrl;
                VideoDuration.Text = CurrentWeblogPost.VideoDuration;
                // A negative stored size shows as an empty box. For example, a height of -1
                // displays "", and saving with the box still empty leaves the stored value
                // unchanged.
                VideoHeight.Text = CurrentWeblogPost.VideoHeight >= 0 ? CurrentWeblogPost.VideoHeight.ToString() : string.Empty;
                VideoWidth.Text = CurrentWeblogPost.VideoWidth >= 0 ? CurrentWeblogPost.VideoWidth.ToString() : string.Empty;

				if (CurrentWeblogPost.HasCategories)
				{
					Tags.SelectedTags = CurrentWeblogPost.Categories;
				}

				if (!Globals.IsNullorEmpty(CurrentWeblogPost.AttachmentFilename))
				{
					PostAttachmentMetaData mdPost = CurrentWeblogPost.Attachment;
					if (mdPost != null)
					{
						Serverfriendlyfilename.Value = mdPost.FileName;
						// The "Existing" marker tells SaveUpdateAttachment there is nothing new to
						// store. It also keeps GetPostFromForm from deleting the attachment,
						// because an empty value means it was removed.
						ServeruploadtempID.Value = "Existing";
						serverfilename.Text = mdPost.FileName;
					}
				}

				// The replies toggle is the inverse of IsLocked, matching PopulateFromYesNo on
				// save.
				SetYesNo(
                    CurrentWeblogPost.PostConfig, 
                    !CurrentWeblogPost.IsLocked, 
                    CurrentWeblogPost.EnableAllOwnerNotification, 
                    CurrentWeblogPost.EnableRatings,
                    CurrentWeblogPost.EnableTrackBacks, 
                    hasMultipleOwners, 
                    CurrentWeblogPost.EnableCrossPosting
                    );

                BindAdditionalFields(CurrentWeblogPost);
			}
			else
			{
				// New post: the category list, the current user time and the moderation,
				// notification and toggle defaults all come from the weblog.
				PopulateCategories(BlogPostType);
				SetDate(UserTime.CurrentUserTime);
				ModerationDDL.Items.FindByValue( CurrentWeblog.ModerationTypeDefault.ToString() ).Selected = true;
				NotificationType.SelectedValue = CurrentWeblog.FeedbackNotificationType;

				SetYesNo(
                    CurrentWeblog.DefaultPostConfig, 
                    CurrentWeblog.EnableCommentsDefault, 
                    CurrentWeblog.EnableAllOwnerNotification, 
                    CurrentWeblog.EnableRatingsDefault,
					CurrentWeblog.EnableTrackbacksDefault, 
                    hasMultipleOwners, 
                    CurrentWeblog.EnableCrossPostingDefault
                    );
			}

            // Bind Default tags
            WeblogConfiguration config = WeblogConfiguration.Instance();
            // The tags are joined with "; ". For example, tags a and b display as "a; b".
            if (config.DefaultAggregateTags != null && config.DefaultAggregateTags.Length > 0)
            {
                DefaultTagsContainer.Visible = true;
                foreach (string tag in config.DefaultAggregateTags)
                {
                    if (DefaultTags.Text.Length > 0)
                        DefaultTags.Text += "; ";

                    DefaultTags.Text += tag;
                }
            }
            else
            {
                DefaultTagsContainer.Visible = false;
            }

            // Bind subforms
            foreach (WrappedSubFormBase subForm in SubForms)
            {
                // A new post binds its subforms with a null DataSource.
                subForm.DataSource = CurrentWeblogPost;
                subForm.DataBind();
            }
		}

        /// <summary>
        /// For an existing post, the post is reloaded from the store and the form values are copied
        /// onto it. If the hidden upload ID is empty, its attachments are deleted first. A new post
        /// starts with PostID -1, no parent, the current user and section, and IsApproved false.
        /// </summary>
        private WeblogPost GetPostFromForm()
		{
			if (CurrentWeblogPost != null)
			{
				CurrentWeblogPost = WeblogPosts.GetPost(context.PostID, false, false, false);

				if (Globals.IsNullorEmpty(ServeruploadtempID.Value))
					PostAttachments.Delete(CurrentWeblogPost.PostID );
			}
			else
			{
				CurrentWeblogPost = new WeblogPost();
				CurrentWeblogPost.Username = context.User.Username;
				CurrentWeblogPost.SectionID = CurrentWeblog.SectionID;
				CurrentWeblogPost.ParentID = 0;
				CurrentWeblogPost.BlogPostType = BlogPostType;
				CurrentWeblogPost.PostID = -1;
				CurrentWeblogPost.IsApproved = false;
			}

			// Ink is handled in four cases when ink is allowed: checked with no saved ink creates
			// ink if any was drawn; checked with saved ink and an empty canvas deletes it; checked
			// with saved ink and a drawing updates it; unchecked deletes any saved ink.
			if (this.EnableInkSupport)
			{
				if (this.EnableInk.Checked)
				{
					if (!CurrentWeblogPost.HasInk)
					{
						if (!Globals.IsNullorEmpty(this.inkWeb.InkData))
						{
							CurrentWeblogPost.InkID = CreateInk();
						}
					}
					else if (Globals.IsNullorEmpty(this.inkWeb.InkData))
					{
						DeleteInk(CurrentWeblogPost);
						CurrentWeblogPost.InkID = -1;
					}
					else
					{
						InkData ink = Ink.Get(CurrentWeblogPost.InkID);
						ink.InkString = this.inkWeb.InkData;
						Ink.Update(ink);
					}
				}
				else if (CurrentWeblogPost.HasInk)
				{
					DeleteInk(CurrentWeblogPost);
					CurrentWeblogPost.InkID = -1;
				}
			}
			
			CurrentWeblogPost.Subject = PostSubject.Text;
            CurrentWeblogPost.Name = postName.Text;
            CurrentWeblogPost.Excerpt = postExcerpt.Text;
            CurrentWeblogPost.Body = PostBody.Text;
            CurrentWeblogPost.PostType = PostContentType.Html;
            CurrentWeblogPost.FormattedBody = null; // clear out the cached formatted body

            // enable video?
            CurrentWeblogPost.SetPostMedia(PostMediaType.Video, false);
		    if (this.EnableVideos) 
            { 
                CurrentWeblogPost.VideoDuration = this.VideoDuration.Text;
                CurrentWeblogPost.VideoImageUrl = this.VideoImageUrl.Text;
                CurrentWeblogPost.VideoUrl = this.VideoUrl.Text;

                // An empty size box leaves the post's existing value in place.
                if (this.VideoHeight.Text.Length > 0)
                    CurrentWeblogPost.VideoHeight = int.Parse(this.VideoHeight.Text);
                if (this.VideoWidth.Text.Length > 0)
                    CurrentWeblogPost.VideoWidth = int.Parse(this.VideoWidth.Text);
                if (CurrentWeblogPost.VideoUrl.Trim().Length > 0)
                    CurrentWeblogPost.SetPostMedia(PostMediaType.Video, true);
            }

			PopulateFromYesNo(CurrentWeblogPost);
			CurrentWeblogPost.Categories = Tags.SelectedTags;

			// The false argument makes the parse case-sensitive against the drop-down's value
			// strings.
			CurrentWeblogPost.ModerationType = (CommentModerationType) Enum.Parse(typeof(CommentModerationType), ModerationDDL.SelectedValue, false);

			// The user's time comes from the pickers, and the stored PostDate is that time
			// converted to server time.
			CurrentWeblogPost.UserTime = GetDate();
			CurrentWeblogPost.PostDate = UserTime.ConvertToServerTime(CurrentWeblogPost.UserTime);

			CurrentWeblogPost.FeedbackNotificationType = NotificationType.SelectedValue;

		    SaveAdditionalFields(CurrentWeblogPost);

			return CurrentWeblogPost;
		}

		/// <summary>
		/// Saves without publishing: SaveAndReturn(false) sets IsApproved to false.
		/// </summary>
		private void SaveButton_Click(object sender, EventArgs e)
		{
			SaveAndReturn(false);
		}

		/// <summary>
		/// Saves and reopens the editor for the saved post. Approval is left as GetPostFromForm set
		/// it: the stored value for an existing post, false for a new one. Because the redirect
		/// carries the new post ID, a new post reopens in edit mode.
		/// </summary>
		private void SaveEditButton_Click(object sender, EventArgs e)
		{
			if (this.Page.IsValid)
			{
                foreach (WrappedSubFormBase subForm in SubForms)
                {
                    // Any invalid subform stops the save; nothing is built or stored.
                    if (!subForm.IsValid())
                        return;
                }

				WeblogPost post = this.GetPostFromForm();
				int postID = -1;

				BlogPostResults result = SavePost(post, out postID);
				if (result == BlogPostResults.OK)
				{
					Response.Redirect(BlogUrls.Instance().PostEditor(CurrentWeblog.SectionID, postID));
				}
				else
					SetError(result);
			}
		}

		private void PostButton_Click(object sender, EventArgs e)
		{
			SaveAndReturn(true);
		}

		/// <summary>
		/// isPublished becomes IsApproved. On success the redirect goes to the post list for a
		/// BlogItem and to the article list for any other type.
		/// </summary>
		private void SaveAndReturn(bool isPublished)
		{
			if (this.Page.IsValid)
			{
                foreach (WrappedSubFormBase subForm in SubForms)
                {
                    if (!subForm.IsValid())
                        return;
                }

				WeblogPost post = this.GetPostFromForm();
				post.IsApproved = isPublished;
                int postID = -1;

				BlogPostResults result = SavePost(post, out postID);
				if (result == BlogPostResults.OK)
				{
					if (post.BlogPostType == BlogPostType.BlogItem)
						Response.Redirect("postlist.aspx?tab=postlist&sectionid=" + CurrentWeblog.SectionID.ToString());
					else
						Response.Redirect("articlelist.aspx?tab=articlelist&sectionid=" + CurrentWeblog.SectionID.ToString());
				}
				else
					SetError(result);
			}
		}

		/// <summary>
		/// Any result other than DuplicatePostName shows the duplicate-body message.
		/// </summary>
		private void SetError(BlogPostResults result)
		{
            ResourceControl resourceControl = FindControl("Message") as ResourceControl;
			resourceControl.ResourceName = result == BlogPostResults.DuplicatePostName ? "Weblog_Exception_DuplicatePostName" : "Weblog_Exception_DuplicatePostBody";
			ErrorPanel.Visible = true;
		}

		/// <summary>
		/// The steps run in order: every subform's ApplyChangesBeforeCommit; then Update when the
		/// context has a post ID, otherwise Add, which returns the new ID. On OK only, the
		/// attachment is stored and ApplyChangesAfterCommit runs. On failure postID keeps the
		/// context's value or whatever Add returned.
		/// </summary>
		private BlogPostResults SavePost(WeblogPost post, out int postID)
        {
            foreach (WrappedSubFormBase rPlugin in SubForms)
                rPlugin.ApplyChangesBeforeCommit(post);

			BlogPostResults result = BlogPostResults.OK;
			
			postID = context.PostID;	
            if (postID > 0)
            {                
                result = WeblogPosts.Update(post);
            }
            else
            {
                result = WeblogPosts.Add(post, context.User, out postID);
            }

			if (result == BlogPostResults.OK)
            {
                SaveUpdateAttachment(postID, post);

                foreach (WrappedSubFormBase subForm in SubForms)
                    subForm.ApplyChangesAfterCommit(post);
            }

			return result;
		}

        /// <summary>
        /// Stores a newly uploaded attachment only when the hidden value is set and is not
        /// "Existing". ToggleTemporary ties the temporary upload to the post, and the file is
        /// written to disk when file-system storage is on and the attachment is not remote. The
        /// category cache is expired on every call.
        /// </summary>
        private void SaveUpdateAttachment(int postID, WeblogPost post)
        {
            if (!Globals.IsNullorEmpty(ServeruploadtempID.Value) && ServeruploadtempID.Value != "Existing")
            {
                WeblogAttachmentSettings attachmentSettings = WeblogConfiguration.Instance().AttachmentSettings;

                // The hidden value must be a GUID string here; anything else makes the Guid
                // constructor throw FormatException.
                Guid saveId = new Guid(ServeruploadtempID.Value);
                PostAttachment attachment = PostAttachments.ToggleTemporary(saveId, Serverfriendlyfilename.Value, postID, CurrentWeblog.SectionID, context.User.UserID);

                if (attachmentSettings.EnableFileSystemStorage && attachment != null && !attachment.IsRemote)
                    attachmentSettings.SaveAttachmentToDisk(attachment, CurrentWeblog.SectionID, postID);
            }

            // expire the cache
            PostCategories.ExpireCategoryCache(post.SectionID);
        }

		#region previewing support
		/// <summary>
		/// Formats a throwaway post with this weblog's section and post type, and returns the
		/// formatted HTML. Nothing is stored.
		/// </summary>
		[AjaxMethod(IncludeControlValuesWithCallBack = false)]
		public string PreviewPost(string text)
		{
			WeblogPost p = new WeblogPost();
			p.Body = text;
			p.Subject = "";
			p.BlogPostType = BlogPostType;
			p.SectionID = CurrentWeblog.SectionID;
			WeblogPosts.PreviewFormat(p);

			return p.FormattedBody;
		}
		#endregion


		#region Private and "reused" methods
		/// <summary>
		/// Converts a 24-hour time to the 12-hour pickers. For example, 00:30 becomes 12 with index
		/// 0 (AM), 12:15 becomes 12 with index 1, and 15:40 becomes 3 with index 1. Hours 1 to 11
		/// keep the current AM/PM selection.
		/// </summary>
		private void SetDate(DateTime dt)
		{
			DatePicker.DateTime = dt;	// set the selected day
			int hour = dt.Hour;

			if (hour == 0)
			{
				hour = 12;
				AMPM.SelectedIndex = 0;
			}
			else if (hour == 12)
				AMPM.SelectedIndex = 1;
			else if (hour > 12)
			{
				hour -= 12;
				AMPM.SelectedIndex = 1;
			}

			// set the hour dropdown to the current hour
			HourPicker.SetSelected(hour);
			MinutePicker.SetSelected(dt.Minute);
		}

		/// <summary>
		/// Reverses SetDate. "AM" with 12 gives 0; any other AM/PM value adds 12 unless the hour is
		/// 12. For example, 3 PM gives 15 and 12 PM stays 12. Seconds are always zero.
		/// </summary>
		private DateTime GetDate()
		{
			int minute = MinutePicker.GetSelected;
			int hour = HourPicker.GetSelected;

			if (AMPM.SelectedValue == "AM")
			{
				if (hour == 12)
					hour = 0;
			}
			else if (hour != 12)
				hour += 12;

			DateTime dt = DatePicker.DateTime;

			return new DateTime( dt.Year, DatePicker.DateTime.Month, DatePicker.DateTime.Day, hour, minute, 0 );
		}

		private void PopulateCategories(BlogPostType bpt)
		{
			Tags.AvailableTags = PostCategories.GetCategories(CurrentWeblog.SectionID, true, true);
		}

		/// <summary>
		/// The ID must name a YesNoRadioButtonList on this control, because the cast result is used
		/// without a null check.
		/// </summary>
		private bool GetYesNo(string ynID)
		{
			return (FindControl(ynID) as YesNoRadioButtonList).SelectedValue;
		}

		private void PopulateFromYesNo(WeblogPost post)
		{
			post.EnableAllOwnerNotification = GetYesNo("ynNotifyAllOwners");
			// Inverted: choosing Yes for replies clears IsLocked.
			post.IsLocked = !GetYesNo("ynEnableReplies");
			post.EnableRatings = GetYesNo("ynEnableRatings");
			post.EnableTrackBacks = GetYesNo("ynEnableTrackBacks");
			post.EnableCrossPosting = GetYesNo("ynEnableCrossPosting");
			post.IsAggregated = GetYesNo("ynAggregatePost");
			post.IsCommunityAggregated = GetYesNo("ynCommunity");
			post.SyndicateExcerpt = GetYesNo("ynSyndicateExcerpt");
		}

		/// <summary>
		/// An unknown ID is ignored. Hiding needs a control whose ID is the same ID plus "_row".
		/// </summary>
		private void EnableYesNo(string ynID, bool Selected, bool enable)
		{
			YesNoRadioButtonList yn = FindControl(ynID) as YesNoRadioButtonList;
			if (yn != null)
			{
				yn.SelectedValue = Selected;
				if (!enable)
					FindControl(ynID+"_row").Visible = false;
			}
		}

        /// <summary>
        /// Aggregation, community and excerpt syndication come from the config flags only for a
        /// BlogItem; for any other post type they are set to No. Every row is shown except
        /// notify-all-owners, which needs more than one owner.
        /// </summary>
        private void SetYesNo(BlogPostConfig bc, bool allowReplies, bool notifyAllOwners, bool rate, bool track, bool hasMultipleOwners, bool crosspost)
		{
			bool isItem = BlogPostType == BlogPostType.BlogItem;

			EnableYesNo("ynEnableReplies", allowReplies, true);
			EnableYesNo("ynNotifyAllOwners", notifyAllOwners, hasMultipleOwners);

			if (isItem)
			{
				EnableYesNo("ynAggregatePost", PostConfigHelper.IsPostConfigSelected(bc, BlogPostConfig.Aggregate), true);
				EnableYesNo("ynCommunity", PostConfigHelper.IsPostConfigSelected(bc, BlogPostConfig.Community), true);
				EnableYesNo("ynSyndicateExcerpt", PostConfigHelper.IsPostConfigSelected(bc, BlogPostConfig.SyndicateExcerpt), true);
			}
			else
			{
				EnableYesNo("ynAggregatePost", false, true);
				EnableYesNo("ynCommunity", false, true);
				EnableYesNo("ynSyndicateExcerpt", false, true);
			}
			EnableYesNo("ynEnableRatings", rate, true);
			EnableYesNo("ynEnableTrackBacks", track, true);
			EnableYesNo("ynEnableCrossPosting", crosspost, true);
		}

		/// <summary>
		/// Returns the ID from Ink.Add, which GetPostFromForm stores as the post's InkID.
		/// </summary>
		private int CreateInk()
		{
			InkData ink = new InkData();
			ink.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
			ink.DateUpdated = System.DateTime.Now;
			ink.InkString = this.inkWeb.InkData;
			ink.SectionID = CurrentWeblog.SectionID;
			ink.UserID = context.User.UserID;

			return CommunityServer.Components.Ink.Add(ink);
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Builds a record holding only the ink ID and section, which is all that is passed to
		/// Ink.Delete.
		/// </summary>
		private void DeleteInk(WeblogPost post)
		{
			InkData ink = new InkData();
			ink.InkID = post.InkID;
			ink.SectionID = CurrentWeblog.SectionID;
			Ink.Delete(ink);
		}

		/// <summary>
		/// Hook for derived controls. Bind calls it only for an existing post, after the standard
		/// fields are filled.
		/// </summary>
		protected virtual void BindAdditionalFields(WeblogPost post)
		{
		}

		/// <summary>
		/// Hook for derived controls, called last in GetPostFromForm so it can override any form
		/// value.
		/// </summary>
		protected virtual void SaveAdditionalFields(WeblogPost post)
		{
		}
		#endregion
		#endregion
	}
}
