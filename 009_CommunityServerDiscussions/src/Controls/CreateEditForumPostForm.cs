/*
 * Renders and processes a forum post form used both to create a post (new thread or reply) and to
 * edit an existing one. Template controls are found by the IDs held in ViewState.
 * AttachChildControls fills the option lists. DataBind seeds the fields and hides options the user
 * or forum doesn't allow. On submit, PopulatePost builds a Thread from the fields, SavePost adds
 * or updates it, and the success actions are chosen by whether the saved post was approved. A
 * preview reaches the same PopulatePost through a client callback and renders it into a
 * ForumPostList. The edited post, the forum and the reply target are lazily loaded, then cached in
 * fields that every step shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
// using CommunityServer.Users.Components; (no assembly holds this namespace; nothing of it is used here)

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Acts as a wrapped form, a callback target and a data-items container, all at once.
	/// </summary>
	public class CreateEditForumPostForm : CommunityServer.Controls.WrappedFormBase, Valbeto.Glow.ICallbackEventHandler, IDataItemsContainer
	{
		/// <summary>
		/// These child controls are set only by AttachChildControls, from the matching Id
		/// properties. Any of them may be null, except PostBodyEditor, PostSubjectTextBox and
		/// SubmitButton, whose absence throws.
		/// </summary>
		protected Editor PostBodyEditor;
		protected TextBox PostSubjectTextBox;
		protected TextBox PostAuthorTextBox;
		protected IText ReplyToBodyText;
		protected IText ReplyToAuthorText;
		protected TextBox EditNotesBodyTextBox;
		protected TextBox CurrentEditNotesTextBox;
		protected System.Web.UI.WebControls.DropDownList PinnedPostDropDownList;
		protected CheckBox IsLockedCheckBox;
		protected CheckBox SubscribeToThreadCheckBox;
		protected CheckBox IsAnonymousPostCheckBox;
		protected ForumPostList PreviewForumPostList;
		protected RadioButtonList PostIconRadioButtonList;
		protected RadioButton TypeQuestionAndAnswerRadioButton;
		protected RadioButton TypeDiscussionRadioButton;
		protected IButton SubmitButton;
		protected IButton QuoteButton;
		protected Control ThreadTypeOptions;

		/// <summary>
		/// Created once by AddPropertyControls. GetPreviewScript uses it to build the client
		/// callback reference.
		/// </summary>
		private CallbackManager _callbackManager;

		/// <summary>
		/// Exposes the Forum as the only data item. Reading it triggers the Forum property's lazy
		/// lookup.
		/// </summary>
		public object[] DataItems
		{
			get
			{
				object[] objs = new object[1];
				objs[0] = this.Forum;
				return objs;
			}
		}

		private Actions _unmoderatedSuccessActions;

		/// <summary>
		/// Defines the action to take after the form is processed successfully
		/// </summary>
		[
		DefaultValue((string)null),
		Browsable(false),
		Description("Defines the action to take after the form is processed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty),
		]
		public virtual Actions UnmoderatedSuccessActions
		{
			get
			{
				return this._unmoderatedSuccessActions;
			}
			// Removes any previous Actions instance from the child controls before storing the new
			// value, so a replaced instance is no longer a child.
			set
			{
				if (this._unmoderatedSuccessActions != null)
					this.Controls.Remove(this._unmoderatedSuccessActions);
				this._unmoderatedSuccessActions = value;
				if (this._unmoderatedSuccessActions != null)
					this.Controls.Add(this._unmoderatedSuccessActions);
			}
		}

		private Actions _moderatedSuccessActions;

		/// <summary>
		/// Defines the action to take after the form is processed successfully
		/// </summary>
		[
		DefaultValue((string)null),
		Browsable(false),
		Description("Defines the action to take after the form is processed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty),
		]
		public virtual Actions ModeratedSuccessActions
		{
			get
			{
				return this._moderatedSuccessActions;
			}
			// Same replace-and-reparent logic as UnmoderatedSuccessActions.
			set
			{
				if (this._moderatedSuccessActions != null)
					this.Controls.Remove(this._moderatedSuccessActions);
				this._moderatedSuccessActions = value;
				if (this._moderatedSuccessActions != null)
					this.Controls.Add(this._moderatedSuccessActions);
			}
		}

		/// <summary>
		/// Each Id property stores a control ID in ViewState and returns an empty string when
		/// unset. AttachChildControls passes these IDs to ForumControlUtility.FindControl.
		/// </summary>
		public string PostBodyEditorId
		{
			get
			{
				return ((string)(this.ViewState["PostBodyEditorId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["PostBodyEditorId"] = value;
			}
		}

		public string PostSubjectTextBoxId
		{
			get
			{
				return ((string)(this.ViewState["PostSubjectTextBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["PostSubjectTextBoxId"] = value;
			}
		}

		public string PinnedPostDropDownListId
		{
			get
			{
				return ((string)(this.ViewState["PinnedPostDropDownListId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["PinnedPostDropDownListId"] = value;
			}
		}

		public string IsLockedCheckBoxId
		{
			get
			{
				return ((string)(this.ViewState["IsLockedCheckBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["IsLockedCheckBoxId"] = value;
			}
		}

		public string SubscribeToThreadCheckBoxId
		{
			get
			{
				return ((string)(this.ViewState["SubscribeToThreadCheckBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["SubscribeToThreadCheckBoxId"] = value;
			}
		}

		public string IsAnonymousPostCheckBoxId
		{
			get
			{
				return ((string)(this.ViewState["IsAnonymousPostCheckBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["IsAnonymousPostCheckBoxId"] = value;
			}
		}

		public string PostIconRadioButtonListId
		{
			get
			{
				return ((string)(this.ViewState["PostIconRadioButtonListId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["PostIconRadioButtonListId"] = value;
			}
		}

		public string PreviewForumPostListId
		{
			get
			{
				return ((string)(this.ViewState["PreviewForumPostListId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["PreviewForumPostListId"] = value;
			}
		}

		public string ThreadTypeOptionsControlId
		{
			get
			{
				return ((string)(this.ViewState["ThreadTypeOptionsControlId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["ThreadTypeOptionsControlId"] = value;
			}
		}

		public string TypeQuestionAndAnswerRadioButtonId
		{
			get
			{
				return ((string)(this.ViewState["TypeQuestionAndAnswerRadioButtonId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["TypeQuestionAndAnswerRadioButtonId"] = value;
			}
		}

		public string TypeDiscussionRadioButtonId
		{
			get
			{
				return ((string)(this.ViewState["TypeDiscussionRadioButtonId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["TypeDiscussionRadioButtonId"] = value;
			}
		}

		public string SubmitButtonId
		{
			get
			{
				return ((string)(this.ViewState["SubmitButtonId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["SubmitButtonId"] = value;
			}
		}

		/// <summary>
		/// Stored by the base form rather than in this control's ViewState.
		/// </summary>
		public string SubFormIds
		{
			get { return base.InternalSubFormIds; }
			set { base.InternalSubFormIds = value; }
		}

		public string ReplyToBodyTextId
		{
			get
			{
				return ((string)(this.ViewState["ReplyToBodyTextId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["ReplyToBodyTextId"] = value;
			}
		}

		public string ReplyToAuthorTextId
		{
			get
			{
				return ((string)(this.ViewState["ReplyToAuthorTextId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["ReplyToAuthorTextId"] = value;
			}
		}

		public string EditNotesBodyTextBoxId
		{
			get
			{
				return ((string)(this.ViewState["EditNotesBodyTextBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["EditNotesBodyTextBoxId"] = value;
			}
		}

		public string CurrentEditNotesTextBoxId
		{
			get
			{
				return ((string)(this.ViewState["CurrentEditNotesTextBoxId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["CurrentEditNotesTextBoxId"] = value;
			}
		}

		public string QuoteButtonId
		{
			get
			{
				return ((string)(this.ViewState["QuoteButtonId"] ?? string.Empty));
			}
			set
			{
				this.ViewState["QuoteButtonId"] = value;
			}
		}

		public string EditNotesValidationGroup
		{
			get
			{
				return ((string)(this.ViewState["EditNotesValidationGroup"] ?? string.Empty));
			}
			set
			{
				this.ViewState["EditNotesValidationGroup"] = value;
			}
		}

		/// <summary>
		/// Lazily asks ForumControlUtility for the current post. A null result is not cached, so
		/// the lookup repeats on each read until a post is found.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_forumPost == null)
				{
					_forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);
				}
				return _forumPost;
			}
			// Accepts only a ForumPost. Assigning null also throws, because null fails the type
			// test.
			set
			{
				if (value is ForumPost)
					_forumPost = value as ForumPost;
				else
					throw new InvalidCastException("DataSource must be a valid ForumPost object");
			}
		}

		private Forum _forum;
		/// <summary>
		/// Resolved in priority order: the edited post's forum, then the reply target's forum, then
		/// the page's current forum. The result is cached once it is non-null.
		/// </summary>
		public virtual Forum Forum
		{
			get
			{
				if (_forum == null)
				{
					if (DataSource != null)
						_forum = ((ForumPost)DataSource).Forum;
					else if (ReplyToPost != null)
						_forum = ReplyToPost.Forum;
					else
						_forum = ForumControlUtility.Instance().GetCurrentForum(this);
				}
				return _forum;
			}
			set
			{
				_forum = value;
			}
		}

		private ForumPost _replyToforumPost;
		/// <summary>
		/// Lazily resolved parent post for replies. It is null when creating a new thread or
		/// editing.
		/// </summary>
		public virtual ForumPost ReplyToPost
		{
			get
			{
				if (_replyToforumPost == null)
				{
					_replyToforumPost = ForumControlUtility.Instance().GetCurrentParentForumPost(this);
				}
				return _replyToforumPost;
			}
			set
			{
				_replyToforumPost = value;
			}
		}

		/// <summary>
		/// Shows the anonymous display name only when the parent post is anonymous and both the
		/// site configuration and the forum allow anonymous user posting. Otherwise it shows the
		/// real author's display name.
		/// </summary>
		public virtual string ReplyToPostAuthorName
		{
			get
			{
				if (ReplyToPost != null)
				{
					if (ReplyToPost.IsAnonymousPost && ForumConfiguration.Instance().EnableUserPostingAsAnonymous && ReplyToPost.Forum.EnableAnonymousPostingForUsers)
						return ResourceManager.GetString("DefaultAnonymousUsername");
					return ReplyToPost.User.DisplayName;
				}
				return string.Empty;
			}
		}
	

		/// <summary>
		/// The callback manager is constructed on the first call only, but it is added to Controls
		/// on every call.
		/// </summary>
		protected override void AddPropertyControls()
		{
			if (_callbackManager == null)
				_callbackManager = new CallbackManager(this, false);

			Controls.Add(_callbackManager);

			if (UnmoderatedSuccessActions != null)
				Controls.Add(UnmoderatedSuccessActions);
			if (ModeratedSuccessActions != null)
				Controls.Add(ModeratedSuccessActions);

			base.AddPropertyControls ();
		}

		private ForumPost _forumPost;
	

		private string _callbackArgument;



		/// <summary>
		/// Resolves the template controls by ID and prepares their contents before DataBind runs.
		/// It also wires the submit handler.
		/// </summary>
		protected override void AttachChildControls()
		{
			PostBodyEditor = ForumControlUtility.Instance().FindControl(this, this.PostBodyEditorId) as Editor;
			PostSubjectTextBox = ForumControlUtility.Instance().FindControl(this, this.PostSubjectTextBoxId) as TextBox;
			PinnedPostDropDownList = ForumControlUtility.Instance().FindControl(this, this.PinnedPostDropDownListId) as System.Web.UI.WebControls.DropDownList;
			IsLockedCheckBox = ForumControlUtility.Instance().FindControl(this, this.IsLockedCheckBoxId) as CheckBox;
			SubscribeToThreadCheckBox = ForumControlUtility.Instance().FindControl(this, this.SubscribeToThreadCheckBoxId) as CheckBox;
			IsAnonymousPostCheckBox = ForumControlUtility.Instance().FindControl(this, this.IsAnonymousPostCheckBoxId) as CheckBox;
			PreviewForumPostList = ForumControlUtility.Instance().FindControl(this, this.PreviewForumPostListId) as ForumPostList;
			PostIconRadioButtonList = ForumControlUtility.Instance().FindControl(this, this.PostIconRadioButtonListId) as RadioButtonList;
			SubmitButton = ForumControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);

			ReplyToBodyText = ForumControlUtility.Instance().FindTextControl(this, this.ReplyToBodyTextId);
			ReplyToAuthorText = ForumControlUtility.Instance().FindTextControl(this, this.ReplyToAuthorTextId);
			EditNotesBodyTextBox = ForumControlUtility.Instance().FindControl(this, this.EditNotesBodyTextBoxId) as TextBox;
			CurrentEditNotesTextBox = ForumControlUtility.Instance().FindControl(this, this.CurrentEditNotesTextBoxId) as TextBox;
			TypeQuestionAndAnswerRadioButton = ForumControlUtility.Instance().FindControl(this, this.TypeQuestionAndAnswerRadioButtonId) as RadioButton;
			TypeDiscussionRadioButton = ForumControlUtility.Instance().FindControl(this, this.TypeDiscussionRadioButtonId) as RadioButton;
			ThreadTypeOptions = ForumControlUtility.Instance().FindControl(this, this.ThreadTypeOptionsControlId);
			
			QuoteButton = ForumControlUtility.Instance().FindButtonControl(this, this.QuoteButtonId);
			
			// These three controls are required, because PopulatePost and DataBind use them
			// without null checks.
			if (PostBodyEditor == null || PostSubjectTextBox == null || SubmitButton == null)
			{
				throw new InvalidOperationException("PostBodyEditorId, PostSubjectTextBoxId and SubmitButtonId must be valid controls to render a CreateEditForumPostForm");
			}

			Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
			CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
			
			if (PinnedPostDropDownList != null && forum != null) 
			{
				// Clearing the items discards the posted selection, so it is saved here and
				// restored afterwards.
				string currentSelection = this.PinnedPostDropDownList.SelectedValue;

				PinnedPostDropDownList.Items.Clear();
				// Each item's value is a sticky duration code that PopulatePost's switch turns
				// into a StickyDate. "0" means not sticky.
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_0"), "0"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_1"), "1"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_3"), "3"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_7"), "7"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_14"), "14"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_30"), "30"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_90"), "90"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_180"), "180"));
				PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_360"), "366"));

				// The "999" option is offered only to forum administrators, holders of the sticky
				// permission and moderators of this section.
				if (
					csContext.User.IsForumAdministrator 
					|| Permissions.ValidatePermissions(forum,Permission.Discussions_StickyPost,csContext.User)
					|| 
					Moderate.CheckIfUserIsModerator(csContext.User.UserID,forum.SectionID)
					)
				{
					PinnedPostDropDownList.Items.Add(new ListItem(ResourceManager.GetString("CreateEditPost_Sticky_999"), "999"));
				}

				// Restores the earlier selection only if it still exists. For example, a posted
				// "999" is dropped for a user who did not get that option.
				if (!String.IsNullOrEmpty(currentSelection) && PinnedPostDropDownList.Items.FindByValue(currentSelection) != null)
					PinnedPostDropDownList.SelectedValue = currentSelection;
			}

			if(PostIconRadioButtonList != null)
			{
				// When emoticons are disabled, the icon list is hidden rather than filled.
				if (csContext.SiteSettings.EnableEmoticons)
				{
                    string currentSelection = this.PostIconRadioButtonList.SelectedValue;

                    PostIconRadioButtonList.Items.Clear();
					
					// The "None" item has an empty value. PopulatePost skips an empty selection
					// and leaves EmoticonID as it stands.
					PostIconRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("None"), ""));

					CommunityServer.Components.Smiley[] smilies = Smilies.GetSmilies(true);
					
					foreach (CommunityServer.Components.Smiley emoticon in smilies)
					{
						if (emoticon != null)
						{
							// Each item's text is an img tag built from the emoticon base URL and
							// the HTML-encoded file name. Its alt text is "text [code]", and the
							// item's value is the smiley ID.
							PostIconRadioButtonList.Items.Add(new ListItem(string.Format("<img src=\"{0}{1}\" alt=\"{2}\" />", Globals.GetSiteUrls().Emoticon, Globals.EnsureHtmlEncoded(emoticon.SmileyUrl), Globals.EnsureHtmlEncoded(emoticon.SmileyText + " [" + emoticon.SmileyCode + "]")), emoticon.SmileyId.ToString()));
						}
					}

                    if (!string.IsNullOrEmpty(currentSelection) && PostIconRadioButtonList.Items.FindByValue(currentSelection) != null)
						PostIconRadioButtonList.SelectedValue = currentSelection;
				}
				
				else
					PostIconRadioButtonList.Visible = false;
			}

			// The thread-type choice is hidden when thread status is off site-wide, or when the
			// forum allows exactly one thread type.
			if (!ForumConfiguration.Instance().EnableThreadStatus || forum.AllowedThreadTypes.Count == 1)
			{
				if (ThreadTypeOptions != null)
					ThreadTypeOptions.Visible = false;
				if (TypeQuestionAndAnswerRadioButton != null)
					TypeQuestionAndAnswerRadioButton.Visible = false;
				if (TypeDiscussionRadioButton != null)
					TypeDiscussionRadioButton.Visible = false;
			}

			// SubmitButton is non-null here, because of the required-control check above.
			SubmitButton.Click += new EventHandler(SubmitButton_Click);

			if (PreviewForumPostList != null)
			{
				// An empty list makes the preview render nothing until a preview callback fills
				// it.
				PreviewForumPostList.DataSource = new List<ForumPost>();
				if (PreviewForumPostList.Tag == WrappedControlTag.Div)
					PreviewForumPostList.Tag = WrappedControlTag.Span;
				// GetPreviewScript writes the callback result into the element with this
				// ContainerId, so it defaults to the list's own ClientID.
				if (string.IsNullOrEmpty(PreviewForumPostList.ContainerId))
					PreviewForumPostList.ContainerId = PreviewForumPostList.ClientID;
			}
		}

		/// <summary>
		/// The common scripts back the client quote function that DataBind registers, so they are
		/// needed only while the quote button is visible.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			if (QuoteButton != null && QuoteButton.Visible)
			{
				ClientScripts.RegisterScriptsForCommon(this);
			}
		}

		/// <summary>
		/// Seeds the form on first load and, on every bind, hides or enables options according to
		/// forum settings and permissions.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			ForumPost post = DataSource as ForumPost;
			ForumPost replyToPost = ReplyToPost;

			Forum forum = Forum;
			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			// Without a forum, the whole form is hidden and nothing else is bound.
			if (forum == null)
			{
				AutomatedVisible = false;
				return;
			}

			// Runs before any field is filled, so a permission failure stops the bind early.
			AccessCheck(forum, context.User, post, replyToPost);

			if (!Page.IsPostBack)
			{
				// When editing, the fields are copied from the post only on the first request, so
				// posted edits survive postbacks.
				if (post != null)
				{
					PostBodyEditor.Text = post.Body;
					PostSubjectTextBox.Text = Globals.HtmlDecode(post.Subject);
					if (CurrentEditNotesTextBox != null)
						CurrentEditNotesTextBox.Text = post.EditNotes;
					// Calculate what the pinned selection should be
					if (PinnedPostDropDownList != null)
					{
                        Thread thread = Threads.GetThread(post.ThreadID);

                        if (thread != null && thread.IsSticky)
                        {
                            // Two years measured back from now: 730 or 731 days, depending on leap
                            // years.
                            TimeSpan twoYears = DateTime.Now - DateTime.Now.AddYears(-2);

                            // Time left until the sticky expires. A StickyDate that has already
                            // passed gives a negative span and selects "1".
                            TimeSpan then = thread.StickyDate.Subtract(DateTime.Now);

                            // Each range maps the remaining time to the nearest duration code,
                            // with about a day of slack. For example, a thread pinned for 7 days
                            // yesterday has about 6 days left, which fails the 4-day test and
                            // passes the 8-day test, so "7" is selected.
                            if (then <= TimeSpan.FromDays(2))
                            {
                                PinnedPostDropDownList.Items.FindByValue("1").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(4))
                            {
                                PinnedPostDropDownList.Items.FindByValue("3").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(8))
                            {
                                PinnedPostDropDownList.Items.FindByValue("7").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(15))
                            {
                                PinnedPostDropDownList.Items.FindByValue("14").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(31))
                            {
                                PinnedPostDropDownList.Items.FindByValue("30").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(92))
                            {
                                PinnedPostDropDownList.Items.FindByValue("90").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(183))
                            {
                                PinnedPostDropDownList.Items.FindByValue("180").Selected = true;
                            }
                            else if (then <= TimeSpan.FromDays(367))
                            {
                                PinnedPostDropDownList.Items.FindByValue("366").Selected = true;
                            }
                            else if (then >= TimeSpan.FromDays(twoYears.Days))
                            {
                                PinnedPostDropDownList.Items.FindByValue("999").Selected = true;
                            }
                        }
                    }
					if (IsLockedCheckBox != null)
					{
						IsLockedCheckBox.Checked = post.IsLocked;
					}
					if (IsAnonymousPostCheckBox != null)
					{
						IsAnonymousPostCheckBox.Checked = post.IsAnonymousPost;
					}
					if (PostIconRadioButtonList != null)
					{
						PostIconRadioButtonList.SelectedValue = post.EmoticonID.ToString();
					}
					// Thread type is shown for editing only on the thread's first post. For a
					// reply, the radios and their container are hidden.
					if (TypeQuestionAndAnswerRadioButton != null && TypeDiscussionRadioButton != null)
					{
						Thread thread = Threads.GetThread(post.ThreadID);
						if (thread != null)
						{
							TypeQuestionAndAnswerRadioButton.Checked = thread.ThreadType == ThreadType.QuestionAndAnswer;
							TypeDiscussionRadioButton.Checked = thread.ThreadType == ThreadType.Discussion;
							if (thread.PostID != post.PostID)
							{
								TypeQuestionAndAnswerRadioButton.Visible = false;
								TypeDiscussionRadioButton.Visible = false;
								if (ThreadTypeOptions != null)
									ThreadTypeOptions.Visible = false;
							}
						}
						else
						{
							if (ThreadTypeOptions != null)
								ThreadTypeOptions.Visible = false;
						}
					}
					
				}
			}

			// Defaults for both new posts and edits, applied only on the first request.
			if (!Page.IsPostBack)
			{
				if (SubscribeToThreadCheckBox != null)
				{
					// Subscription is unavailable to anonymous users and to users with thread
					// tracking turned off.
					if ((context.User.IsAnonymous) || (!context.User.EnableThreadTracking))
					{
						SubscribeToThreadCheckBox.Checked = false;
						SubscribeToThreadCheckBox.Visible = false; 
					}
				}

				// For a new reply, the subject defaults to the parent's subject. The reply prefix
				// is added unless the subject already starts with it, compared case-insensitively.
				if (post == null && replyToPost != null)
				{
					if (string.IsNullOrEmpty(PostSubjectTextBox.Text))
					{
						if (!replyToPost.Subject.ToLower().StartsWith(ResourceManager.GetString("ReplyPrefix").ToLower()))
							PostSubjectTextBox.Text = ResourceManager.GetString("ReplyPrefix") + Globals.HtmlDecode(replyToPost.Subject);
						else
							PostSubjectTextBox.Text = Globals.HtmlDecode(replyToPost.Subject);
					}
					// With Quote=true in the query string, the body is prefilled with the parent's
					// rendered body inside quote tags that name its author.
					if (context.QueryString["Quote"] != null && context.QueryString["Quote"].ToLower() == "true")
						PostBodyEditor.Text = "[quote user=\"" + replyToPost.User.DisplayName + "\"]" + replyToPost.RenderedBody(PostTarget.InternalAwareLink_Email) + "[/quote]";
				}

				// Insert a new post, default Threadtype by section to QA

				if (post == null && TypeQuestionAndAnswerRadioButton != null && TypeDiscussionRadioButton != null)
				{
					// A new post defaults to question-and-answer when the forum has thread status
					// enabled, and to discussion otherwise.
					TypeQuestionAndAnswerRadioButton.Checked = forum.EnableThreadStatus;
					TypeDiscussionRadioButton.Checked = !forum.EnableThreadStatus;
				}

				// A reply to a locked post starts with the lock box checked.
				if (post == null && (replyToPost != null) && (IsLockedCheckBox != null) && replyToPost.IsLocked == true)
				{
					IsLockedCheckBox.Checked = true;
				}
			}
				
			// Edit notes apply only to existing posts.
			if (post == null)
			{
				if (EditNotesBodyTextBox != null)
					EditNotesBodyTextBox.Visible = false;
				if (CurrentEditNotesTextBox != null)
					CurrentEditNotesTextBox.Visible = false;
			}

			if (this.ReplyToBodyText != null)
			{
				// The wrapping div's ID, ClientID plus "__QuoteText", is what the client quote
				// function looks up.
				if (replyToPost != null)
					this.ReplyToBodyText.Text = string.Format("<div id=\"{0}__QuoteText\">{1}</div>", ClientID, replyToPost.RenderedBody(PostTarget.InternalAwareLink_Email));
				else
					this.ReplyToBodyText.Visible = false;
			}

			if (this.QuoteButton != null)
			{
				// The quote button works only when the parent body is shown, because the script
				// reads the selection from that div.
				if (replyToPost != null && ReplyToBodyText != null && ReplyToBodyText.Visible)
				{
					this.QuoteButton.Attributes["onclick"] = string.Format("{0}_Quote(); return false;", ClientID);

					// Registers, once per control under the key ClientID + "_Quote", a function
					// with four steps. It runs the editor's bookmark script, then takes the HTML
					// selected inside the quote div. It passes the encoded invalid-selection
					// message to the helper, then inserts any content wrapped in quote tags for
					// the parent's author.
					ForumControlUtility.Instance().RegisterStartupScript(
						this,
						typeof(CreateEditForumPostForm),
						ClientID + "_Quote",
						string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nfunction {1}_Quote()\n{{\n{0};\nvar quotableText = document.getElementById('{1}__QuoteText');\nvar content = Valbeto_Common.GetSelectedHtmlInElement(quotableText,true,false,'{2}');\nif (content)\n{{\n{3};\n}}\n}}\n// ]]>\n</script>",
							PostBodyEditor.GetBookmarkScript()
							, ClientID
							, CommunityServer.Components.JavaScript.Encode(ResourceManager.GetString("CreateEditPost_InvalidQuoteSelection"))
                            , PostBodyEditor.GetContentInsertScript("'[quote user=\"" + CommunityServer.Components.JavaScript.Encode(replyToPost.User.DisplayName) + "\"]' + content + '[/quote]'")
                            )
						, false
						);
				}
				else
					QuoteButton.Visible = false;
			}


			if (this.ReplyToAuthorText != null)
				if (replyToPost != null)
				{
					// Uses the same anonymous-name rule as ReplyToPostAuthorName, but applies it
					// to the current forum.
					if (replyToPost.IsAnonymousPost && ForumConfiguration.Instance().EnableUserPostingAsAnonymous && forum.EnableAnonymousPostingForUsers)
						this.ReplyToAuthorText.Text = ResourceManager.GetString("DefaultAnonymousUsername");
					else
						this.ReplyToAuthorText.Text = replyToPost.User.DisplayName;
				}
				else
					this.ReplyToAuthorText.Visible = false;

			// Is Anonymous 
			if (IsAnonymousPostCheckBox != null)
			{
				// The anonymous option is unchecked and hidden unless both the configuration and
				// the forum allow anonymous posting by users.
				if (!ForumConfiguration.Instance().EnableUserPostingAsAnonymous || !forum.EnableAnonymousPostingForUsers)
				{
					IsAnonymousPostCheckBox.Checked = false;
					IsAnonymousPostCheckBox.Visible = false;
				}
			}

			// Pinned and Lock (Pinned is similar to sticky, but for a defined period)
            if (PinnedPostDropDownList != null)
            {
                // The pin list stays visible only for a new thread, not a reply, and only for
                // administrators, holders of the lock permission or moderators. In that case the
                // lock box is enabled and binding ends here.
                if (context.User.IsForumAdministrator
                    ||
                    Permissions.ValidatePermissions(forum, Permission.Discussions_Lock, context.User)
                    ||
                    Moderate.CheckIfUserIsModerator(context.User.UserID, forum.SectionID)
                    )
                {
                    if (replyToPost == null)
                    {
                        if (IsLockedCheckBox != null)
                            IsLockedCheckBox.Enabled = true;
                        return;
                    }
                }

                // Every other case hides the pin list.
                PinnedPostDropDownList.Visible = false;
            }
		}

		/// <summary>
		/// Validates, builds and saves the post, then runs the post-commit sub-forms and the
		/// success actions.
		/// </summary>
		private void SubmitButton_Click(object sender, EventArgs e)
		{
            // Page validators are checked only when the button triggers validation. The base
            // form's IsValid then runs in every case.
            if (SubmitButton.CausesValidation && !Page.IsValid)
                return;

            if (!IsValid())
                return;

			// When editing and the configuration requires edit notes, the edit-notes validation
			// group must also pass.
			if (DataSource != null && ForumConfiguration.Instance().RequireEditNotes && !ForumControlUtility.Instance().IsValid(this.EditNotesValidationGroup, this.Page))
				return;

			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			// make the post
			Thread forumsPost = PopulatePost();

			// add the post
			ForumPost post = this.SavePost(forumsPost);

			// execute the sub forms
			this.ExecuteSubFormsAfterCommit(post);

			// The saved post's approval state chooses between the moderated and unmoderated
			// actions. Either one may be unset, and then nothing runs.
			if (!post.IsApproved)
			{
				if (this.ModeratedSuccessActions != null)
				{
					this.ModeratedSuccessActions.Execute(this, post);
				}
			}
			else if (this.UnmoderatedSuccessActions != null)
			{
				this.UnmoderatedSuccessActions.Execute(this, post);
			}
		}

		/// <summary>
		/// Builds the post exactly as a submit would, including the before-commit sub-forms, but
		/// formats it instead of saving it. Returns the rendered HTML, or an empty string without a
		/// preview list.
		/// </summary>
		protected string Preview ()
		{
			Thread forumsPost = PopulatePost();
			Posts.FormatPost(forumsPost);

			if (this.PreviewForumPostList != null)
			{
				List<ForumPost> posts = new List<ForumPost>();

				// For a reply, the parent is shown above the preview.
				if (ReplyToPost != null)
					posts.Add(ReplyToPost);
				posts.Add(forumsPost);

				this.PreviewForumPostList.DataSource = posts;
				this.PreviewForumPostList.DataBind();

				// Renders the list into a string so the callback can return it as HTML.
				StringWriter sw = new StringWriter();
				HtmlTextWriter output = new HtmlTextWriter(sw);
				PreviewForumPostList.RenderControl(output, false);

				return sw.ToString() ;
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Adds the post when the forum is a real section and the post has no ID yet. Otherwise it
		/// updates the post and fetches it again, so the caller gets the stored state.
		/// </summary>
		protected virtual ForumPost SavePost(CommunityServer.Discussions.Components.Thread post)
		{
			ForumPost newPost;
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (Forum.SectionID > 0 && post.PostID <= 0)
			{
				if (post.User != null)
				{
					// Uses the post's own user when one is set, falling back to the current user.
					newPost = Posts.AddPost(post, post.User);
				}
				else
				{
					newPost = Posts.AddPost(post, context.User);
				}

				// With Answer=true, the new post is marked as an answer. The XOR sets the flag
				// only because the condition ensures it is clear, and the change is then saved
				// with a second update.
				if (context.QueryString ["Answer"] != null && context.QueryString ["Answer"].ToLower () == "true" && (newPost.PostStatus & PostStatus.IsAnswer) != PostStatus.IsAnswer)
				{
					newPost.PostStatus ^= PostStatus.IsAnswer;
					newPost.AnswerSuggestedByUserId = newPost.User.UserID;
					Posts.UpdatePost (newPost, newPost.User.UserID);
				}
			}
			else
			{
				Posts.UpdatePost(post, context.User.UserID);

				newPost = Posts.GetPost(post.PostID, context.User.UserID, false, false, true);
			}

			return newPost;
		}

		/// <summary>
		/// Builds the Thread to save or preview. When editing, it copies the stored post's fields;
		/// otherwise it starts a new post. In both cases it then overlays the form's values and the
		/// permission-dependent settings.
		/// </summary>
		protected virtual Thread PopulatePost()
		{
			Thread forumsPost = null;
            CommunityServer.Discussions.Components.Forum forum = Forum;
			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
			ForumPost post = DataSource as ForumPost;
			if (post != null)
			{
				forumsPost = new Thread();

				if (post.PostID != post.ParentID)
				{
					forumsPost.ParentID = post.ParentID;
				}

				forumsPost.PostID = post.PostID;
				forumsPost.PostLevel = post.PostLevel;
				forumsPost.SectionID = post.SectionID;
				forumsPost.PostDate = post.PostDate;
				forumsPost.CopyPollDataFrom(post);
				forumsPost.InkID = post.InkID;

                // The sticky state lives on the thread, so it is copied from there rather than
                // from the post.
                Thread thread = Threads.GetThread(post.ThreadID);
				forumsPost.IsSticky = thread.IsSticky;
				forumsPost.StickyDate = thread.StickyDate;

				// Other CoPy of ForumPost properties
				forumsPost.Username = post.Username;
				forumsPost.UserID = post.UserID;
				forumsPost.IsIgnoredPost = post.IsIgnoredPost;
				forumsPost.Categories = post.Categories;
				forumsPost.FormattedBody = post.FormattedBody;

				forumsPost.ParentID = post.ParentID;
				forumsPost.SectionID = post.SectionID;
				forumsPost.ThreadID = post.ThreadID;

				forumsPost.ThreadDate = post.ThreadDate;
				forumsPost.ThreadStartDate = post.ThreadStartDate;
				forumsPost.ThreadStarterUsername = post.ThreadStarterUsername;
				forumsPost.ThreadIDNext = post.ThreadIDNext;
				forumsPost.ThreadIDPrev = post.ThreadIDPrev;
				forumsPost.SortOrder = post.SortOrder;
				forumsPost.Replies = post.Replies;

				forumsPost.IsApproved = post.IsApproved;

				forumsPost.AttachmentFilename = post.AttachmentFilename;
				forumsPost.Views = post.Views;
				forumsPost.HasRead = post.HasRead;
				forumsPost.UserHostAddress = post.UserHostAddress;
				forumsPost.PostMedia = post.PostMedia;
				forumsPost.Name = post.Name;
				forumsPost.UserTime = post.UserTime;

				// Carries over the post's serialized extended data, such as the AuthorID attribute
				// used for anonymous posts.
				forumsPost.SetSerializerData(post.GetSerializerData());


				forumsPost.Points = post.Points;
				forumsPost.TotalRatings = post.TotalRatings;
				forumsPost.RatingSum = post.RatingSum;

                forumsPost.PostStatus = post.PostStatus;
                forumsPost.SpamScore = post.SpamScore;
			}

			if (forumsPost == null)
			{
				forumsPost = new Thread();

				forumsPost.SectionID = forum.SectionID;

				if (ReplyToPost != null)
				{
				    forumsPost.ParentID = ReplyToPost.PostID;
				    forumsPost.ThreadID = ReplyToPost.ThreadID;

					// For a reply, the parent's cached data is expired. This also happens on
					// preview, which calls this method too.
					Posts.ExpirePostCache(ReplyToPost);
				}
				else
					forumsPost.ParentID = 0;

				forumsPost.PostDate = System.DateTime.Now;
				forumsPost.Username = context.User.Username;
				forumsPost.UserID = context.User.UserID;
                forumsPost.IsIgnoredPost = context.User.IsIgnored;
			}

			Thread thePost = null;

			// A new thread has no ThreadID, so it has no existing thread to inherit a type from.
			if (forumsPost.ThreadID > 0)
			{
				thePost = Threads.GetThread(forumsPost.ThreadID);
			}

			if (thePost != null)
			{
                forumsPost.ThreadType = thePost.ThreadType;
			}
			// Thread type precedence: the checked radio button, then question-and-answer if the
			// forum enables thread status, then the type inherited above.
			if (ForumConfiguration.Instance().EnableThreadStatus)
			{
				if (TypeQuestionAndAnswerRadioButton != null && TypeDiscussionRadioButton != null)
				{
					if (TypeQuestionAndAnswerRadioButton.Checked)
						forumsPost.ThreadType = ThreadType.QuestionAndAnswer;
					else if (TypeDiscussionRadioButton.Checked)
						forumsPost.ThreadType = ThreadType.Discussion;
				}
				else if (forum.EnableThreadStatus)
					forumsPost.ThreadType = ThreadType.QuestionAndAnswer;

				// A disallowed type is swapped for the other one. For example, question-and-answer
				// in a discussion-only forum becomes discussion.
				if (!forum.IsAllowedThreadType(forumsPost.ThreadType))
				{
					if (forumsPost.ThreadType == ThreadType.QuestionAndAnswer)
						forumsPost.ThreadType = ThreadType.Discussion;
					else
						forumsPost.ThreadType = ThreadType.QuestionAndAnswer;
				}

				if (forumsPost.ThreadType == ThreadType.QuestionAndAnswer)
				{
					// The forum's default status NotAnswered is stored as QuestionNotAnswered. Any
					// other default is used as is.
					if (forum.DefaultThreadStatusValue == ThreadStatus.NotAnswered)
						forumsPost.Status = ThreadStatus.QuestionNotAnswered;
					else
						forumsPost.Status = forum.DefaultThreadStatusValue;
				}
				else if (forumsPost.ThreadType == ThreadType.Discussion)
				{
					forumsPost.Status = ThreadStatus.NotQuestion;
				}
			}
			// The body and subject always come from the form. The content type depends on whether
			// the editor can produce rich text.
			forumsPost.PostMedia = 0;
			forumsPost.Body = PostBodyEditor.Text;
			forumsPost.PostType = PostBodyEditor.IsRichTextCapable ? PostContentType.RichTextFormat : PostContentType.PlainText;

			forumsPost.Subject = PostSubjectTextBox.Text;
			
			if (IsLockedCheckBox != null)
				forumsPost.IsLocked = IsLockedCheckBox.Checked;

			// Tracking is forced off when the forum's SectionID is 0.
			if (SubscribeToThreadCheckBox != null && forum.SectionID != 0)
				forumsPost.IsTracked = SubscribeToThreadCheckBox.Checked;
			else
				forumsPost.IsTracked = false;

			// Anonymous posting needs five things: the checkbox, the user-anonymous configuration,
			// the forum's user-anonymous flag, the site's anonymous posting setting and the
			// forum's anonymous posting flag.
			if (IsAnonymousPostCheckBox != null && ForumConfiguration.Instance().EnableUserPostingAsAnonymous && forum.EnableAnonymousPostingForUsers && CSContext.Current.SiteSettings.EnableAnonymousUserPosting && forum.EnableAnonymousPosting)
			{
				forumsPost.IsAnonymousPost = IsAnonymousPostCheckBox.Checked;
			}
			else
			{
				forumsPost.IsAnonymousPost = false;
			}

			if (forumsPost.IsAnonymousPost)
			{
				User anonymousUser = Users.GetAnonymousUser();
				// The real author's ID is kept in AuthorID and in the "AuthorID" extended
				// attribute. The attribute is written only if empty, so a repeat edit keeps the
				// first value. The visible username and ID are then replaced with the anonymous
				// user's.
				forumsPost.AuthorID = forumsPost.UserID;

				if (Globals.IsNullorEmpty(forumsPost.GetExtendedAttribute("AuthorID")))
					forumsPost.SetExtendedAttribute("AuthorID", forumsPost.AuthorID.ToString());

				forumsPost.Username = anonymousUser.Username;
				forumsPost.UserID = anonymousUser.UserID;
			}
		
			if(PostIconRadioButtonList != null && !String.IsNullOrEmpty(PostIconRadioButtonList.SelectedValue))
				forumsPost.EmoticonID = Int32.Parse(PostIconRadioButtonList.SelectedValue);

			if (EditNotesBodyTextBox != null)
			{
				
				// The header is formatted from the HTML-decoded resource with four values: the
				// editor's display name, the time, the timezone offset and the date, in the site's
				// formats.
				string editNotesHeader = string.Format(context.Context.Server.HtmlDecode(ResourceManager.GetString("CreateEditPost_EditNotesRecord")), context.User.DisplayName, System.DateTime.Now.ToString(context.SiteSettings.TimeFormat), context.SiteSettings.TimezoneOffset.ToString(), DateTime.Now.ToString(context.SiteSettings.DateFormat));
				string editNotesCurrent = "\n" + EditNotesBodyTextBox.Text;
				// Earlier notes follow the new ones after a blank line. For example, header H,
				// input "typo" and earlier "old" give "H\ntypo\n\nold" before Formatter.EditNotes
				// runs.
				if (!string.IsNullOrEmpty(forumsPost.EditNotes))
				{
					editNotesCurrent = editNotesCurrent + "\n\n" + forumsPost.EditNotes;
				}
				forumsPost.EditNotes = Formatter.EditNotes(editNotesHeader + editNotesCurrent);
			}

			// Pin changes require the lock permission. Without it, the sticky fields stay as
			// copied from the thread, or at their defaults for a new post.
			if (Permissions.ValidatePermissions(forum, Permission.Discussions_Lock, context.User))
			{
				if (PinnedPostDropDownList != null && System.Convert.ToInt32(PinnedPostDropDownList.SelectedItem.Value) > 0)
				{
						forumsPost.IsSticky = true;

						// Each code sets the expiry from today's date at midnight. For example, 30
						// gives today plus one month, and 999 gives today plus 25 years.
						switch (System.Convert.ToInt32(PinnedPostDropDownList.SelectedItem.Value))
						{
							case 1:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddDays(1);
								break;
							case 3:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddDays(3);
								break;
							case 7:								
								forumsPost.StickyDate = System.DateTime.Now.Date.AddDays(7);
								break;
							case 14:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddDays(14);
								break;
							case 30:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddMonths(1);
								break;
							case 90:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddMonths(3);
								break;
							case 180:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddMonths(6);
								break;
							case 366:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddYears(1);
								break;
							case 999:
								forumsPost.StickyDate = System.DateTime.Now.Date.AddYears(25);
								break;
						}
				}
				else
				{
					// Selecting "0" unpins a sticky post and resets StickyDate to the post date.
					if (forumsPost.IsSticky)
					{
						forumsPost.IsSticky = false;
						forumsPost.StickyDate = forumsPost.PostDate;
					}
			}
		}
			
			// With Answer=true in an existing question-and-answer thread, the answer flag is
			// toggled on this post.
			if (ForumConfiguration.Instance().EnableThreadStatus && thePost != null && thePost.ThreadType == ThreadType.QuestionAndAnswer && context.QueryString ["Answer"] != null && context.QueryString ["Answer"].ToLower () == "true")
			{
				forumsPost.PostStatus ^= PostStatus.IsAnswer;
			}

			// Looked up by the final username. For an anonymous post, this is the anonymous user,
			// so approval bypass is judged for that account.
			User user = Users.GetUser(forumsPost.Username);

			// Check if user is approval exempt, if so, set this property on the post to bypass moderation
			if (Permissions.ValidatePermissions(forum, Permission.Discussions_BypassApproval, user))
			{
				forumsPost.AutoApprove = true;
			}

			// Sub-forms can adjust the post before it is returned. This runs for previews as well
			// as submits.
			this.ExecuteSubFormsBeforeCommit(forumsPost);

			return forumsPost;
		}

		#region Callback
		/// <summary>
		/// Stores the argument for GetCallbackResult, which ASP.NET calls afterwards.
		/// </summary>
		public void RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		public string GetCallbackResult()
		{
			// Only "preview" produces output; any other argument returns an empty string.
			if (_callbackArgument == null)
				return String.Empty;

			// Makes sure AttachChildControls has resolved the controls that Preview reads.
			this.EnsureChildControls();

			switch (_callbackArgument)
			{
				case "preview":
					return Preview();
			}

			return String.Empty;
		}

		/// <summary>
		/// Builds client script that clears the preview container and resets the WebForm callback
		/// post data, so current field values are re-collected. It then calls back with "preview",
		/// writes the result into the container and runs the caller's encoded script.
		/// </summary>
		public string GetPreviewScript(string callbackScript)
		{
			this.EnsureChildControls();

			if (PreviewForumPostList != null)
				return "document.getElementById('" + PreviewForumPostList.ContainerId + "').innerHTML=''; __theFormPostData = ''; __theFormPostCollection = new Array(); WebForm_InitCallback(); " + _callbackManager.GetCallbackEventReference(this, "'preview'", "new Function('result', 'document.getElementById(\\'" + PreviewForumPostList.ContainerId + "\\').innerHTML=result;" + CommunityServer.Components.JavaScript.Encode(callbackScript ?? string.Empty) + "')", "", "", false);
			return string.Empty;
		}
		#endregion

		/// <summary>
		/// Checks permissions only for forums with a positive SectionID. Editing an existing post
		/// checks the edit permission. Separately, either the reply permission on the parent post
		/// or the create-topic permission is checked, depending on whether a reply target exists.
		/// </summary>
		protected virtual void AccessCheck(Forum forum, User user, ForumPost post, ForumPost replyToPost)
		{
			if (forum.SectionID > 0)
			{
				if (post != null && post.PostID > 0)
				{
					Permissions.AccessCheck(forum, Permission.Forums_EditPosts, user, post);
				}
				if (replyToPost != null)
				{
					Permissions.AccessCheck(forum, Permission.Forums_ReplyToPosts, user, replyToPost);
				}
				else
				{
					Permissions.AccessCheck(forum, Permission.Forums_CreateTopics, user);
				}
			}
		}
	}
}
