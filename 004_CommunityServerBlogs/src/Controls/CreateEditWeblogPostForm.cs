/*
 * Creates or edits a weblog post. DataSource finds the current post and loads it again, and Weblog
 * is taken from that post or from the request context. AttachChildControls looks up each child
 * control by the ID held in ViewState, wires the submit handler and rebuilds the drop-down items,
 * so it must run before DataBind, PopulatePost or Preview use those fields. DataBind checks access
 * and, on first load only, fills the controls from the post or from the blog's defaults. On
 * submit, PopulatePost copies the control values onto a post and SavePost adds or updates it,
 * after which sub-forms and SuccessActions run. A preview goes through an ASP.NET client callback:
 * GetPreviewScript emits the script, RaiseCallbackEvent stores the argument, and GetCallbackResult
 * renders the preview HTML.
 */
namespace CommunityServer.Blogs.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.IO;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using CommunityServer.Blogs.Components;
	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer;
	using Valbeto.Glow;
	using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;
	using DropDownList = System.Web.UI.WebControls.DropDownList;
	using PostConfigHelper = CommunityServer.Blogs.Components.PostConfigHelper;

	/// <summary>
	/// Only PostBodyEditor, PostSubjectTextBox and SubmitButton are required. Every other protected
	/// control field may stay null, and each use of one is guarded by a null check, so a template
	/// can leave optional inputs out.
	/// </summary>
	public class CreateEditWeblogPostForm : WrappedFormBase, IDataItemsContainer, ICallbackEventHandler
	{
		/// <summary>
		/// Control references assigned in AttachChildControls from the matching *Id properties.
		/// They are null until that method has run.
		/// </summary>
		protected Editor PostBodyEditor;
		protected TextBox PostSubjectTextBox;
		protected WeblogPostList PreviewWeblogPostList;
		protected IButton SubmitButton;

		protected TextBox PostNameTextBox;
		protected Editor PostExcerptEditor;
		protected DropDownList CommentModerationDropDownList;
		protected DateTimeSelector PostDateDateTimeSelector;
		protected DropDownList FeedbackNotificationDropDownList;
		protected CheckBox EnableAllOwnerNotificationCheckBox;
		protected CheckBox EnableCommentsCheckBox;
		protected CheckBox EnableRatingsCheckBox;
		protected CheckBox EnableTrackBacksCheckBox;
		protected CheckBox EnableCrossPostingCheckBox;
		protected CheckBox IsAggregatedCheckBox;
		protected CheckBox IsCommunityAggregatedCheckBox;
		protected CheckBox SyndicateExcerptCheckBox;
		protected CheckBox IsPublishedCheckBox;
		protected CustomValidator CustomValidator;

		/// <summary>
		/// Created once in AddPropertyControls and used by GetPreviewScript to build the client
		/// callback reference, so a preview script can only be built after that method has run.
		/// </summary>
		private CallbackManager _callbackManager;
		/// <summary>
		/// Held both here and as a child control, so the actions take part in the control tree.
		/// </summary>
		private Actions _successActions;

		/// <summary>
		/// Lazily loaded cache behind DataSource.
		/// </summary>
		private WeblogPost _weblogPost;
		private Weblog _weblog;

		/// <summary>
		/// Set by RaiseCallbackEvent and read by GetCallbackResult. ASP.NET calls those two in that
		/// order during a callback.
		/// </summary>
		private string _callbackArgument;

		/// <summary>
		/// Exposes the weblog to data-binding expressions. Reading Weblog here can trigger its lazy
		/// lookup.
		/// </summary>
		public object[] DataItems
		{
			get { return new object[] {Weblog}; }
		}

		[
			PersistenceMode(PersistenceMode.InnerProperty),
			Browsable(false),
			DefaultValue((string) null),
			Description("Defines the action to take after the form is processed successfully")
		]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			// Removes the previous instance from Controls before adding the new one, so only the
			// current actions remain a child. Assigning null just detaches the old one.
			set
			{
				if (_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}

		public string PostBodyEditorId
		{
			// Every *Id property is kept in ViewState so it survives postbacks. An unset ID comes
			// back as an empty string rather than null and is passed to FindControl as is.
			get { return ViewState["PostBodyEditorId"] as string ?? string.Empty; }
			set { ViewState["PostBodyEditorId"] = value; }
		}

		public string PostSubjectTextBoxId
		{
			get { return ViewState["PostSubjectTextBoxId"] as string ?? string.Empty; }
			set { ViewState["PostSubjectTextBoxId"] = value; }
		}

		public string PreviewWeblogPostListId
		{
			get { return ViewState["PreviewWeblogPostListId"] as string ?? string.Empty; }
			set { ViewState["PreviewWeblogPostListId"] = value; }
		}

		public string SubmitButtonId
		{
			get { return ViewState["SubmitButtonId"] as string ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		public string PostNameTextBoxId
		{
			get { return ViewState["PostNameTextBoxId"] as string ?? string.Empty; }
			set { ViewState["PostNameTextBoxId"] = value; }
		}

		public string PostExcerptEditorId
		{
			get { return ViewState["PostExcerptEditorId"] as string ?? string.Empty; }
			set { ViewState["PostExcerptEditorId"] = value; }
		}

		public string CommentModerationDropDownListId
		{
			get { return ViewState["CommentModerationDropDownListId"] as string ?? string.Empty; }
			set { ViewState["CommentModerationDropDownListId"] = value; }
		}

		public string PostDateDateTimeSelectorId
		{
			get { return ViewState["PostDateDateTimeSelectorId"] as string ?? string.Empty; }
			set { ViewState["PostDateDateTimeSelectorId"] = value; }
		}

		public string FeedbackNotificationDropDownListId
		{
			get { return ViewState["FeedbackNotificationDropDownListId"] as string ?? string.Empty; }
			set { ViewState["FeedbackNotificationDropDownListId"] = value; }
		}

		public string EnableAllOwnerNotificationCheckBoxId
		{
			get { return ViewState["EnableAllOwnerNotificationCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["EnableAllOwnerNotificationCheckBoxId"] = value; }
		}

		public string EnableCommentsCheckBoxId
		{
			get { return ViewState["EnableCommentsCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["EnableCommentsCheckBoxId"] = value; }
		}

		public string EnableRatingsCheckBoxId
		{
			get { return ViewState["EnableRatingsCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["EnableRatingsCheckBoxId"] = value; }
		}

		public string EnableTrackBacksCheckBoxId
		{
			get { return ViewState["EnableTrackBacksCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["EnableTrackBacksCheckBoxId"] = value; }
		}

		public string EnableCrossPostingCheckBoxId
		{
			get { return ViewState["EnableCrossPostingCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["EnableCrossPostingCheckBoxId"] = value; }
		}

		public string IsAggregatedCheckBoxId
		{
			get { return ViewState["IsAggregatedCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["IsAggregatedCheckBoxId"] = value; }
		}

		public string IsCommunityAggregatedCheckBoxId
		{
			get { return ViewState["IsCommunityAggregatedCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["IsCommunityAggregatedCheckBoxId"] = value; }
		}

		public string SyndicateExcerptCheckBoxId
		{
			get { return ViewState["SyndicateExcerptCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["SyndicateExcerptCheckBoxId"] = value; }
		}

		public string IsPublishedCheckBoxId
		{
			get { return ViewState["IsPublishedCheckBoxId"] as string ?? string.Empty; }
			set { ViewState["IsPublishedCheckBoxId"] = value; }
		}

		public string CustomValidatorId
		{
			get { return ViewState["CustomValidatorId"] as string ?? string.Empty; }
			set { ViewState["CustomValidatorId"] = value; }
		}

		/// <summary>
		/// Forwards to the base class's InternalSubFormIds. The sub-forms named there are the ones
		/// run before and after commit.
		/// </summary>
		public string SubFormIds
		{
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}

		public override object DataSource
		{
			// On first access, gets the current post from the request context and then loads it
			// again by ID through GetPost(id, true, false, false). A null result is not cached, so
			// the lookup repeats on each access while no post exists.
			get
			{
				if (_weblogPost == null)
				{
					_weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
					if (_weblogPost != null)
						_weblogPost = WeblogPosts.GetPost(_weblogPost.PostID, true, false, false);
				}
				return _weblogPost;
			}
			// Only a WeblogPost is accepted. Assigning null also throws, because `null is
			// WeblogPost` is false.
			set
			{
				if (value is WeblogPost)
					_weblogPost = value as WeblogPost;
				else
					throw new InvalidCastException("DataSource must be a valid WeblogPost object");
			}
		}

		public virtual Weblog Weblog
		{
			// Prefers the weblog of the post being edited and falls back to the weblog in the
			// request context. Only a non-null result stays cached.
			get
			{
				if (_weblog == null)
				{
					if (DataSource != null)
						_weblog = ((WeblogPost) DataSource).Weblog;
					else
						_weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
				}
				return _weblog;
			}
			set { _weblog = value; }
		}

		public BlogPostType BlogPostType
		{
			// Defaults to BlogPostType.Post when nothing is stored. It is applied only when
			// PopulatePost creates a new post.
			get { return (BlogPostType) (ViewState["BlogPostType"] ?? BlogPostType.Post); }
			set { ViewState["BlogPostType"] = value; }
		}

		protected override void AddPropertyControls()
		{
			// The callback manager is created only once, so repeated calls reuse the same
			// instance. It is added before base.AddPropertyControls runs.
			if (_callbackManager == null)
				_callbackManager = new CallbackManager(this, false);

			Controls.Add(_callbackManager);
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			PostBodyEditor = WeblogControlUtility.Instance().FindControl(this, PostBodyEditorId) as Editor;
			PostSubjectTextBox = WeblogControlUtility.Instance().FindControl(this, PostSubjectTextBoxId) as TextBox;
			PreviewWeblogPostList = WeblogControlUtility.Instance().FindControl(this, PreviewWeblogPostListId) as WeblogPostList;

			PostNameTextBox = WeblogControlUtility.Instance().FindControl(this, PostNameTextBoxId) as TextBox;
			PostExcerptEditor = WeblogControlUtility.Instance().FindControl(this, PostExcerptEditorId) as Editor;
			CommentModerationDropDownList = WeblogControlUtility.Instance().FindControl(this, CommentModerationDropDownListId) as DropDownList;
			PostDateDateTimeSelector = WeblogControlUtility.Instance().FindControl(this, PostDateDateTimeSelectorId) as DateTimeSelector;
			FeedbackNotificationDropDownList = WeblogControlUtility.Instance().FindControl(this, FeedbackNotificationDropDownListId) as DropDownList;
			EnableAllOwnerNotificationCheckBox = WeblogControlUtility.Instance().FindControl(this, EnableAllOwnerNotificationCheckBoxId) as CheckBox;
			EnableCommentsCheckBox = WeblogControlUtility.Instance().FindControl(this, EnableCommentsCheckBoxId) as CheckBox;
			EnableRatingsCheckBox = WeblogControlUtility.Instance().FindControl(this, EnableRatingsCheckBoxId) as CheckBox;
			EnableTrackBacksCheckBox = WeblogControlUtility.Instance().FindControl(this, EnableTrackBacksCheckBoxId) as CheckBox;
			EnableCrossPostingCheckBox = WeblogControlUtility.Instance().FindControl(this, EnableCrossPostingCheckBoxId) as CheckBox;
			IsAggregatedCheckBox = WeblogControlUtility.Instance().FindControl(this, IsAggregatedCheckBoxId) as CheckBox;
			IsCommunityAggregatedCheckBox = WeblogControlUtility.Instance().FindControl(this, IsCommunityAggregatedCheckBoxId) as CheckBox;
			SyndicateExcerptCheckBox = WeblogControlUtility.Instance().FindControl(this, SyndicateExcerptCheckBoxId) as CheckBox;
			IsPublishedCheckBox = WeblogControlUtility.Instance().FindControl(this, IsPublishedCheckBoxId) as CheckBox;
			CustomValidator = WeblogControlUtility.Instance().FindControl(this, CustomValidatorId) as CustomValidator;

			// check for submit button
			SubmitButton = WeblogControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

			// These three controls are used without null checks in DataBind and PopulatePost, so a
			// missing one fails here.
			if ((PostBodyEditor == null) || (PostSubjectTextBox == null) || (SubmitButton == null))
				throw new InvalidOperationException("PostBodyEditorId, PostSubjectTextBoxId and SubmitButtonId must be valid controls to render a CreateEditWeblogPostForm");

			// Submitting only works once this handler is attached, which is another reason
			// AttachChildControls must run before the postback events.
			SubmitButton.Click += SubmitButton_Click;

			// Blank dates are disallowed because PopulatePost reads DateTime from the selector and
			// converts it to server time.
			if (PostDateDateTimeSelector != null)
				PostDateDateTimeSelector.AllowBlankValues = false;

			string selectedVal;
			if (CommentModerationDropDownList != null)
			{
				// The posted value is read before the items are cleared, because the list is
				// rebuilt on every request. It is reselected only if it matches one of the three
				// rebuilt values; otherwise the first item stays selected. For example, a posted
				// value equal to ((int)CommentModerationType.All).ToString() selects the third
				// item.
				selectedVal = Context.Request.Form[CommentModerationDropDownList.UniqueID];

				CommentModerationDropDownList.Items.Clear();
				CommentModerationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CommentModerationDropDownList_None"), ((int) CommentModerationType.None).ToString()));
				CommentModerationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CommentModerationDropDownList_Anonymous"), ((int) CommentModerationType.Anonymous).ToString()));
				CommentModerationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CommentModerationDropDownList_All"), ((int) CommentModerationType.All).ToString()));

				if (CommentModerationDropDownList.Items.FindByValue(selectedVal) != null)
					CommentModerationDropDownList.SelectedValue = selectedVal;
			}

			if (FeedbackNotificationDropDownList != null)
			{
				// Uses the same rebuild-then-reselect pattern as the moderation list, with the
				// three FeedbackNotificationType values.
				selectedVal = Context.Request.Form[FeedbackNotificationDropDownList.UniqueID];

				FeedbackNotificationDropDownList.Items.Clear();
				FeedbackNotificationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("FeedbackNotificationDropDownList_None"), ((int) FeedbackNotificationType.None).ToString()));
				FeedbackNotificationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("FeedbackNotificationDropDownList_AllFeedback"), ((int) FeedbackNotificationType.All).ToString()));
				FeedbackNotificationDropDownList.Items.Add(new ListItem(ResourceManager.GetString("FeedbackNotificationDropDownList_AllComments"), ((int) FeedbackNotificationType.Comments).ToString()));

				if (FeedbackNotificationDropDownList.Items.FindByValue(selectedVal) != null)
					FeedbackNotificationDropDownList.SelectedValue = selectedVal;
			}

			// set default blog post list value
			if (PreviewWeblogPostList != null)
			{
				// An empty list means the preview renders no post until Preview supplies one.
				PreviewWeblogPostList.DataSource = new List<WeblogPost>();

				// Ul is swapped for Div, and ContainerId falls back to the ClientID.
				// GetPreviewScript uses ContainerId as the element id in document.getElementById.
				if (PreviewWeblogPostList.Tag == WrappedControlTag.Ul)
					PreviewWeblogPostList.Tag = WrappedControlTag.Div;

				if (string.IsNullOrEmpty(PreviewWeblogPostList.ContainerId))
					PreviewWeblogPostList.ContainerId = PreviewWeblogPostList.ClientID;
			}
		}

		/// <summary>
		/// Without a blog, the form is hidden and returns before the access check. Field values are
		/// filled only on the first load; on postbacks the controls keep their posted values.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			WeblogPost post = DataSource as WeblogPost;
			Weblog blog = Weblog;
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			if (blog == null)
			{
				AutomatedVisible = false;
				return;
			}

			// Runs before any field is filled, so an edit or create check applies to every bind
			// that has a blog.
			AccessCheck(blog, csContext.User, post);

			if (!Page.IsPostBack)
			{
				if (post != null)
				{
					PostBodyEditor.Text = post.Body;
					// The subject is HTML-decoded for the plain text box. PopulatePost writes the
					// text back as typed.
					PostSubjectTextBox.Text = Globals.HtmlDecode(post.Subject);

					if (PostNameTextBox != null)
						PostNameTextBox.Text = post.Name;

					if (PostExcerptEditor != null)
						PostExcerptEditor.Text = post.Excerpt;

					if (PostDateDateTimeSelector != null)
						PostDateDateTimeSelector.DateTime = UserTime.ConvertToUserTime(post.PostDate);

					if (CommentModerationDropDownList != null)
						CommentModerationDropDownList.Items.FindByValue(((int) post.ModerationType).ToString()).Selected = true;

					if (FeedbackNotificationDropDownList != null)
						FeedbackNotificationDropDownList.Items.FindByValue(((int) post.FeedbackNotificationType).ToString()).Selected = true;

					if (EnableAllOwnerNotificationCheckBox != null)
						EnableAllOwnerNotificationCheckBox.Checked = post.EnableAllOwnerNotification;

					// The checkbox is the inverse of IsLocked: checked means comments are open.
					// PopulatePost applies the same inversion.
					if (EnableCommentsCheckBox != null)
						EnableCommentsCheckBox.Checked = !post.IsLocked;

					if (EnableRatingsCheckBox != null)
						EnableRatingsCheckBox.Checked = post.EnableRatings;

					if (EnableTrackBacksCheckBox != null)
						EnableTrackBacksCheckBox.Checked = post.EnableTrackBacks;

					if (EnableCrossPostingCheckBox != null)
						EnableCrossPostingCheckBox.Checked = post.EnableCrossPosting;

					if (IsAggregatedCheckBox != null)
						IsAggregatedCheckBox.Checked = post.IsAggregated;

					if (IsCommunityAggregatedCheckBox != null)
						IsCommunityAggregatedCheckBox.Checked = post.IsCommunityAggregated;

					if (SyndicateExcerptCheckBox != null)
						SyndicateExcerptCheckBox.Checked = post.SyndicateExcerpt;

					if (IsPublishedCheckBox != null)
						IsPublishedCheckBox.Checked = post.IsApproved;
				}
				else
				{
					// For a new post, the defaults come from the blog. The aggregation and excerpt
					// flags are read from blog.DefaultPostConfig through PostConfigHelper.
					if (PostDateDateTimeSelector != null)
						PostDateDateTimeSelector.DateTime = UserTime.CurrentUserTime;

					if (CommentModerationDropDownList != null)
						CommentModerationDropDownList.Items.FindByValue(((int) blog.ModerationTypeDefault).ToString()).Selected = true;

					if (FeedbackNotificationDropDownList != null)
						FeedbackNotificationDropDownList.Items.FindByValue(((int) blog.FeedbackNotificationType).ToString()).Selected = true;

					if (IsAggregatedCheckBox != null)
						IsAggregatedCheckBox.Checked = PostConfigHelper.IsPostConfigSelected(blog.DefaultPostConfig, BlogPostConfig.IsAggregated);

					if (IsCommunityAggregatedCheckBox != null)
						IsCommunityAggregatedCheckBox.Checked = PostConfigHelper.IsPostConfigSelected(blog.DefaultPostConfig, BlogPostConfig.IsCommunityAggregated);

					if (SyndicateExcerptCheckBox != null)
					{
						SyndicateExcerptCheckBox.Checked = PostConfigHelper.IsPostConfigSelected(blog.DefaultPostConfig, BlogPostConfig.SyndicateExcerpt);
					}


					if (EnableCommentsCheckBox != null)
					{
						EnableCommentsCheckBox.Checked = blog.EnableCommentsDefault;
					}

					if (EnableAllOwnerNotificationCheckBox != null)
					{
						EnableAllOwnerNotificationCheckBox.Checked = blog.EnableAllOwnerNotification;
					}

					if (EnableRatingsCheckBox != null)
					{
						EnableRatingsCheckBox.Checked = blog.EnableRatingsDefault;
					}

					if (EnableTrackBacksCheckBox != null)
					{
						EnableTrackBacksCheckBox.Checked = blog.EnableTrackbacksDefault;
					}

					if (EnableCrossPostingCheckBox != null)
					{
						EnableCrossPostingCheckBox.Checked = blog.EnableCrossPostingDefault;
					}
				}
			}

			// disable EnableAllOwnerNotificationCheckBox when owner is only user
			if (EnableAllOwnerNotificationCheckBox != null && blog.OwnerArray.Length <= 1)
				EnableAllOwnerNotificationCheckBox.Enabled = false;
		}

		/// <summary>
		/// Stops when page validation failed (checked only if the button causes validation) or when
		/// the form's own IsValid() fails. A null from SavePost means the error was already
		/// reported through CustomValidator, so neither the sub-forms nor SuccessActions run. On
		/// success, both receive the saved post with its final PostID.
		/// </summary>
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// don't continue on validation failure
			if ((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
				return;

			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			// save it
			WeblogPost post = PopulatePost();

			post = SavePost(post);

			if (post != null)
			{
				ExecuteSubFormsAfterCommit(post);

				if (SuccessActions != null)
					SuccessActions.Execute(this, post);
			}
		}

		/// <summary>
		/// Builds a post from the current control values without saving it, formats it with
		/// PreviewFormat and renders the preview list into a string. Because PopulatePost runs
		/// ExecuteSubFormsBeforeCommit, sub-forms also see preview posts. Returns an empty string
		/// when no preview list is configured.
		/// </summary>
		protected string Preview()
		{
			WeblogPost post = PopulatePost();

			WeblogPosts.PreviewFormat(post);

			if (PreviewWeblogPostList != null)
			{
				var formList = new List<WeblogPost>();
				formList.Add(post);

				PreviewWeblogPostList.DataSource = formList;
				PreviewWeblogPostList.DataBind();

				var sw = new StringWriter();
				var hw = new HtmlTextWriter(sw);

				PreviewWeblogPostList.RenderControl(hw, false);

				return sw.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// A PostID above zero means update; otherwise Add assigns the new ID through postID. The
		/// error results listed in the switch set a message on CustomValidator (when present) and
		/// return null. Any other result is treated as success. For example, a new post with PostID
		/// -1 goes to Add; if Add returns 42, post.PostID becomes 42.
		/// </summary>
		protected virtual WeblogPost SavePost(WeblogPost post)
		{
			BlogPostResults result = BlogPostResults.Success;
			int postID = post.PostID;

			if (postID > 0)
				result = WeblogPosts.Update(post);
			else
				result = WeblogPosts.Add(post, WeblogControlUtility.Instance().GetCurrentCSContext(Page).User, out postID);

			switch (result)
			{
				case BlogPostResults.DuplicateBody:
					if (CustomValidator != null)
					{
						CustomValidator.ErrorMessage = ResourceManager.GetString("Weblog_Exception_DuplicatePostBody");
						CustomValidator.IsValid = false;
					}
					return null;
				case BlogPostResults.DuplicationName:
					if (CustomValidator != null)
					{
						CustomValidator.ErrorMessage = ResourceManager.GetString("Weblog_Exception_DuplicatePostBody");
						CustomValidator.IsValid = false;
					}
					return null;
				case BlogPostResults.UnKnownError:
					if (CustomValidator != null)
					{
						CustomValidator.ErrorMessage = ResourceManager.GetString("Weblog_Exception_UnknownError");
						CustomValidator.IsValid = false;
					}
					return null;
			}

			post.PostID = postID;
			return post;
		}

		/// <summary>
		/// An existing post is loaded again with GetPost(id, false, false, false), so the edits are
		/// applied to the stored record rather than to the instance cached by DataSource. A new
		/// post gets its owner, section, type and PostID -1, which makes SavePost choose Add.
		/// </summary>
		protected virtual WeblogPost PopulatePost()
		{
			WeblogPost post = DataSource as WeblogPost;

			if (post != null)
			{
				post = WeblogPosts.GetPost(post.PostID, false, false, false);
			}
			else
			{
				post = new WeblogPost();
				post.Username = WeblogControlUtility.Instance().GetCurrentCSContext(Page).User.Username;
				post.SectionID = Weblog.SectionID;
				post.ParentID = 0;
				post.BlogPostType = BlogPostType;
				post.PostID = -1; // new entry
				post.IsApproved = false;
				post.UserID = WeblogControlUtility.Instance().GetCurrentCSContext(Page).User.UserID;
			}

			post.Subject = PostSubjectTextBox.Text;

			if (PostNameTextBox != null)
				post.Name = PostNameTextBox.Text;

			if (PostExcerptEditor != null)
				post.Excerpt = PostExcerptEditor.Text;

			if (PostBodyEditor != null)
				post.Body = PostBodyEditor.Text;

			// Content is always stored as HTML. FormattedBody is reset to null on every populate,
			// so no previously formatted body is carried with the edited text.
			post.PostType = PostContentType.Html;
			post.FormattedBody = null;
			post.PostMedia = PostMediaType.Normal;

			if (EnableAllOwnerNotificationCheckBox != null)
				post.EnableAllOwnerNotification = EnableAllOwnerNotificationCheckBox.Checked;

			// When a control is absent, a fixed default applies instead: comments open, and
			// ratings, trackbacks, cross-posting and both aggregation flags enabled. Later,
			// excerpt syndication defaults to off and moderation and feedback notification to
			// None.
			if (EnableCommentsCheckBox != null)
				post.IsLocked = !EnableCommentsCheckBox.Checked;
			else
				post.IsLocked = false;

			if (EnableRatingsCheckBox != null)
				post.EnableRatings = EnableRatingsCheckBox.Checked;
			else
				post.EnableRatings = true;

			if (EnableTrackBacksCheckBox != null)
				post.EnableTrackBacks = EnableTrackBacksCheckBox.Checked;
			else
				post.EnableTrackBacks = true;

			if (EnableCrossPostingCheckBox != null)
				post.EnableCrossPosting = EnableCrossPostingCheckBox.Checked;
			else
				post.EnableCrossPosting = true;

			if (IsAggregatedCheckBox != null)
				post.IsAggregated = IsAggregatedCheckBox.Checked;
			else
				post.IsAggregated = true;

			if (IsCommunityAggregatedCheckBox != null)
				post.IsCommunityAggregated = IsCommunityAggregatedCheckBox.Checked;
			else
				post.IsCommunityAggregated = true;

			if (SyndicateExcerptCheckBox != null)
				post.SyndicateExcerpt = SyndicateExcerptCheckBox.Checked;
			else
				post.SyndicateExcerpt = false;

			// The selected value is the enum's integer string written in AttachChildControls, so
			// Int32.Parse turns it straight back into the enum.
			if (CommentModerationDropDownList != null)
				post.ModerationType = (CommentModerationType) Int32.Parse(CommentModerationDropDownList.SelectedValue);
			else
				post.ModerationType = CommentModerationType.None;

			// Without the checkbox, new posts (PostID -1) become approved, while existing posts
			// keep their stored approval.
			if (IsPublishedCheckBox != null)
				post.IsApproved = IsPublishedCheckBox.Checked;
			else if (post.PostID <= 0)
				post.IsApproved = true;

			// UserTime comes from the selector, or from the current time converted to user time.
			// PostDate is then derived from UserTime by converting it back to server time.
			if (PostDateDateTimeSelector != null)
				post.UserTime = PostDateDateTimeSelector.DateTime;
			else
				post.UserTime = UserTime.ConvertToUserTime(DateTime.Now);
			post.PostDate = UserTime.ConvertToServerTime(post.UserTime);

			if (FeedbackNotificationDropDownList != null)
				post.FeedbackNotificationType = (FeedbackNotificationType) Int32.Parse(FeedbackNotificationDropDownList.SelectedValue);
			else
				post.FeedbackNotificationType = FeedbackNotificationType.None;

			// Sub-forms can still change the post here, before it is saved or previewed.
			ExecuteSubFormsBeforeCommit(post);

			return post;
		}

		#region ICallbackEventHandler Members

		/// <summary>
		/// Only stores the argument. The actual work happens in GetCallbackResult, which ASP.NET
		/// calls next.
		/// </summary>
		public void RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		/// <summary>
		/// EnsureChildControls attaches the control fields, which a callback needs before Preview
		/// can read them. Only the "preview" argument produces output; a null or any other argument
		/// returns an empty string.
		/// </summary>
		public string GetCallbackResult()
		{
			if (_callbackArgument == null)
				return string.Empty;

			EnsureChildControls();

			switch (_callbackArgument)
			{
				case "preview":
					return Preview();
			}

			return string.Empty;
		}

		#endregion

		/// <summary>
		/// The emitted script clears the preview container and resets __theFormPostData and
		/// __theFormPostCollection. It then calls WebForm_InitCallback, so the callback carries the
		/// form's current field values. The result handler writes the returned HTML into the
		/// container and then runs callbackScript, JavaScript-encoded, with null treated as empty.
		/// Returns an empty string when there is no preview list.
		/// </summary>
		public string GetPreviewScript(string callbackScript)
		{
			EnsureChildControls();

			if (PreviewWeblogPostList != null)
			{
				return "document.getElementById('" + PreviewWeblogPostList.ContainerId + "').innerHTML=''; __theFormPostData = ''; __theFormPostCollection = new Array(); WebForm_InitCallback(); " + _callbackManager.GetCallbackEventReference(this, "'preview'", "new Function('result', 'document.getElementById(\\'" + PreviewWeblogPostList.ContainerId + "\\').innerHTML=result;" + JavaScript.Encode((callbackScript ?? "")) + "')", "", "", false);
			}

			return string.Empty;
		}

		/// <summary>
		/// A post with an ID above zero needs Post_Edit on that post. A null or new post needs
		/// Post_Create on the blog.
		/// </summary>
		protected virtual void AccessCheck(Weblog blog, User user, WeblogPost post)
		{
			if (post != null && post.PostID > 0)
				Permissions.AccessCheck(blog, Permission.Post_Edit, user, post);
			else
				Permissions.AccessCheck(blog, Permission.Post_Create, user);
		}
	}
}
