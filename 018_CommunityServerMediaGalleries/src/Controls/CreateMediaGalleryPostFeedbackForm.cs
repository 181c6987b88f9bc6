/*
 * Web form control that posts a comment under a media gallery post. AttachChildControls first
 * finds the template's fields by the IDs held in ViewState and hooks the submit button. DataBind
 * then hides the form when there is no post or the user may not respond, and otherwise pre-fills
 * the fields. Submit_Click checks validation and permission again, builds a child MediaGalleryPost
 * with its approval flags, and can store the name and URL in a "CommentUser" cookie. It then saves
 * the comment and runs SuccessActions with the new comment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// The template fields below are found by ID, so any of them except Message and Submit may be
	/// null, and every use checks for that.
	/// </summary>
	public class CreateMediaGalleryPostFeedbackForm : WrappedFormBase
	{
		private TextBox Subject;
		private TextBox Name;
		private TextBox Message;
		private TextBox Url;
		private CheckBox Remember;
		private IButton Submit;

		/// <summary>
		/// Filled by AttachChildControls from ControlIdsToHideFromRegisteredUsers; DataBind hides
		/// these controls for authenticated users.
		/// </summary>
		protected List<Control> ControlsToHideFromRegisteredUsers;


		private Actions _successActions = null;
		/// <summary>
		/// Cached post; DataSource fills it from the current context on first read.
		/// </summary>
		private CommunityServer.MediaGalleries.Components.MediaGalleryPost _post = null;


		/// <summary>
		/// The setter takes the old Actions out of Controls before adding the new one, so a
		/// replaced action does not stay in the control tree.
		/// </summary>
		[
		Browsable(false),
		DefaultValue(null),
		PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		Description("Defines the action to take after the form is processed successfully")
		]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set
			{
				if (_successActions != null)
					Controls.Remove(_successActions);
				_successActions = value;
				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// This and the other ...Id properties keep template control IDs in ViewState; an unset ID
		/// reads as an empty string.
		/// </summary>
		public string SubjectTextBoxId
		{
			get
			{
				return (string)(ViewState["SubjectTextBoxId"] ?? string.Empty);
			}
			set
			{
				ViewState["SubjectTextBoxId"] = value;
			}
		}


		public string NameTextBoxId
		{
			get
			{
				return (string)(ViewState["NameTextBoxId"] ?? string.Empty);
			}
			set
			{
				ViewState["NameTextBoxId"] = value;
			}
		}

		public string UrlTextBoxId
		{
			get
			{
				return (string)(ViewState["UrlTextBoxId"] ?? string.Empty);
			}
			set
			{
				ViewState["UrlTextBoxId"] = value;
			}
		}

		public string MessageTextBoxId
		{
			get
			{
				return (string)(ViewState["MessageTextBoxId"] ?? string.Empty);
			}
			set
			{
				ViewState["MessageTextBoxId"] = value;
			}
		}

		public string RememberCheckboxId
		{
			get
			{
				return (string)(ViewState["RememberCheckboxId"] ?? string.Empty);
			}
			set
			{
				ViewState["RememberCheckboxId"] = value;
			}
		}

		public string SubmitButtonId
		{
			get
			{
				return (string)(ViewState["SubmitButtonId"] ?? string.Empty);
			}
			set
			{
				ViewState["SubmitButtonId"] = value;
			}
		}

		/// <summary>
		/// Comma-separated list of IDs, for example "NameArea,UrlArea"; IDs that match no control
		/// are skipped.
		/// </summary>
		public string ControlIdsToHideFromRegisteredUsers
		{
			get
			{
				return (string)(ViewState["ControlIdsToHideFromRegisteredUsers"] ?? string.Empty);
			}
			set
			{
				ViewState["ControlIdsToHideFromRegisteredUsers"] = value;
			}
		}

		protected override void AttachChildControls()
		{
			Subject = MediaGalleryControlUtility.Instance().FindControl(this, SubjectTextBoxId) as TextBox;
			Name = MediaGalleryControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
			Url = MediaGalleryControlUtility.Instance().FindControl(this, UrlTextBoxId) as TextBox;
			Message = MediaGalleryControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;
			Remember = MediaGalleryControlUtility.Instance().FindControl(this, RememberCheckboxId) as CheckBox;
			Submit = MediaGalleryControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

			// Each ID in the comma list is looked up; only the controls that are found go into the
			// list.
			string[] controlsToHide = this.ControlIdsToHideFromRegisteredUsers.Split(',');
			ControlsToHideFromRegisteredUsers = new List<Control>();
			if (controlsToHide != null && controlsToHide.Length > 0)
			{
				foreach (string controlId in controlsToHide)
				{
					Control ctl = MediaGalleryControlUtility.Instance().FindControl(this, controlId);
					if (ctl != null)
						ControlsToHideFromRegisteredUsers.Add(ctl);
				}
			}


			// Subject, Name, Url and Remember are optional, but the form cannot post without a
			// message box and a submit button.
			if (Message == null || Submit == null)
			{
				throw new InvalidOperationException("MessageTextBoxId, and SubmitButtonId" +
				                                    " must be valid controls to render a CreateMediaGalleryPostForm");
			}

			// The click handler is attached here, so the button only works after child controls
			// are attached.
			Submit.Click += Submit_Click;
		}

		protected override void AddPropertyControls()
		{
			// Controls not part of the template should be added using the base method
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			// SuccessActions is added before the base adds the remaining property controls.
			base.AddPropertyControls();
		}

		/// <summary>
		/// Gets/Sets The MediaGalleryPost to for which the feedback form will be loaded
		/// </summary>
		public override object DataSource
		{
			get
			{
				// Lazy lookup: the current post comes from the page context unless a post was
				// assigned before.
				if (_post == null)
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				return _post;
			}
			set
			{
				// Any value that is not a MediaGalleryPost, null included, throws
				// InvalidCastException.
				if (value is CommunityServer.MediaGalleries.Components.MediaGalleryPost)
				{
					this._post = value as CommunityServer.MediaGalleries.Components.MediaGalleryPost;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}

		public override void DataBind()
		{
			base.DataBind();

			CommunityServer.MediaGalleries.Components.MediaGalleryPost post = this.DataSource as CommunityServer.MediaGalleries.Components.MediaGalleryPost;
			// With no post there is nothing to comment on, so the form hides itself.
			if (post == null)
			{
				this.AutomatedVisible = false;
				return;
			}


			// Uses the post's section when it is already a MediaGallery, and otherwise loads the
			// gallery by SectionID.
			CommunityServer.MediaGalleries.Components.MediaGallery mediaGallery = post.Section as CommunityServer.MediaGalleries.Components.MediaGallery
			                                                                      ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(
			                                                                      	post.SectionID);
			CommunityServer.Components.CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

			// Check if the current user has permission to respond to this post
			if (!CommunityServer.Components.Permissions.ValidatePermissions(mediaGallery, 
				CommunityServer.Components.Permissions.RESPOND_TO_POSTS,
				context.User,
				post))
			{
				this.AutomatedVisible = false;
				return;
			}



			// Fields are pre-filled only on the first request, so values the user typed survive
			// postbacks.
			if (Page.Request.IsAuthenticated)
			{
				if (Name != null && !Page.IsPostBack)
					Name.Text = context.User.DisplayName;

				if (Url != null && !Page.IsPostBack)
					Url.Text = CommunityServer.Components.Globals.FullPath(
						CommunityServer.Components.SiteUrls.Instance().UserProfile(context.User.Username));

				// Controls meant only for anonymous visitors, such as name or URL rows, are hidden
				// for signed-in users.
				foreach (Control ctl in ControlsToHideFromRegisteredUsers)
				{
					ctl.Visible = false;
				}
			}
			else if (!Page.IsPostBack)
			{
				// Anonymous visitors get back the name and URL they saved earlier through the
				// Remember box.
				HttpCookie userCookie = Context.Request.Cookies["CommentUser"];

				if (userCookie != null)
				{
					if (Name != null && !Page.IsPostBack)
						Name.Text = userCookie.Values["Name"];

					if (Url != null && !Page.IsPostBack)
						Url.Text = userCookie.Values["Url"];
				}
			}


			// For example, a post titled "Sunset" gives the default subject "re: Sunset",
			// HTML-decoded first.
			if (Subject != null && !Page.IsPostBack)
				Subject.Text = "re: " + CommunityServer.Components.Globals.HtmlDecode(post.Subject);
		}

		protected virtual void Submit_Click(object sender, System.EventArgs e)
		{
			// Makes sure the fields are found and the click handler is hooked before the fields
			// are read.
			this.EnsureChildControls();
			CommunityServer.MediaGalleries.Components.MediaGalleryPost post = this.DataSource as CommunityServer.MediaGalleries.Components.MediaGalleryPost;
			// Page validation counts only when the button triggers validation; the form's own
			// IsValid and the post's presence are always checked.
			if (Submit.CausesValidation && !Page.IsValid)
				return;
			else if (!this.IsValid() || post == null)
				return;



			// The permission check runs again here because a postback can arrive without passing
			// through DataBind's hiding.
			CommunityServer.MediaGalleries.Components.MediaGallery mediaGallery = post.Section as CommunityServer.MediaGalleries.Components.MediaGallery
			                                                                      ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(
			                                                                      	post.SectionID);
			CommunityServer.Components.CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

			
			// Check if the current user has permission to respond to this post
			if (!CommunityServer.Components.Permissions.ValidatePermissions(mediaGallery, 
				CommunityServer.Components.Permissions.RESPOND_TO_POSTS,
				context.User,
				post))
			{
				return;
			}



			CommunityServer.MediaGalleries.Components.MediaGalleryPost comment = new CommunityServer.MediaGalleries.Components.MediaGalleryPost();
			// TitleUrl holds the commenter's URL, and it is normalised further down.
			comment.TitleUrl = Url != null ? Url.Text : string.Empty;
			// An empty Subject box falls back to "re: " plus the parent post's subject.
			comment.Subject = (Subject != null && !string.IsNullOrEmpty(Subject.Text)) ?
				Subject.Text : "re: " + CommunityServer.Components.Globals.HtmlDecode(post.Subject); // Only subtitute if needed
			comment.Body = Message.Text;
			comment.Excerpt = string.Empty;

			// In a moderated gallery only users with MANAGE_POSTS get an approved comment; in an
			// unmoderated gallery every comment is approved.
			if (mediaGallery.ModerateComments)
			{
				if (Permissions.ValidatePermissions(
					mediaGallery,
					Permissions.MANAGE_POSTS,
					context.User))
				{
					comment.IsApproved = true;
				}
				else
				{
					comment.IsApproved = false;
				}
			}
			else
				comment.IsApproved = true;

			// Media Gallery Posts are only auto approved if their parent Media Gallery is part of a Hub.
			if (mediaGallery.Hub != null)
			{
				// AutoApprove is set only when the gallery belongs to a Hub; otherwise it keeps
				// the object's default.
				comment.AutoApprove = true;
			}

			// The comment is linked to its parent post and its gallery section.
			comment.ParentID = post.PostID;
			comment.SectionID = mediaGallery.SectionID;
			comment.UserHostAddress = this.Page.Request.UserHostAddress;
			comment.UserTime = comment.PostDate = DateTime.Now;

			// Registered User
			comment.SubmittedUserName = Name != null ? Name.Text : context.User.DisplayName;
			// UserID always comes from the current context user, even when the typed display name
			// differs.
			comment.UserID = context.User.UserID;

			// Add HTTP to the url if it's not already in there
			if (!string.IsNullOrEmpty(comment.TitleUrl) && !comment.TitleUrl.StartsWith("http://") && !comment.TitleUrl.StartsWith("https://"))
				comment.TitleUrl = "http://" + comment.TitleUrl;

			// Stores whatever is in the Name and Url boxes, so a later anonymous visit can
			// pre-fill them in DataBind.
			if (Remember != null && Remember.Checked)
			{
				// Create cookie for user
				HttpCookie userCookie = new HttpCookie("CommentUser");
				userCookie.Values.Add("Name", Name != null ? Name.Text : string.Empty);
				userCookie.Values.Add("Url", Url != null ? Url.Text : string.Empty);

				// The cookie is set with no expiry here, so its lifetime is whatever the
				// HttpCookie defaults give.
				Context.Response.SetCookie(userCookie);
			}

			// The saved comment returned by CreateComment replaces the local object, so
			// SuccessActions gets the stored version.
			comment = MediaGalleries.Components.MediaGalleryPosts.CreateComment(post.PostID, comment);

			if (SuccessActions != null)
				SuccessActions.Execute(this, comment);
		}
	}
}
