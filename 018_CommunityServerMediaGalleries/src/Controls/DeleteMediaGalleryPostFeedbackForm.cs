/*
 * Form control that deletes one comment on a media gallery post. The comment comes from
 * DataSource, set explicitly or resolved lazily from the current page and then cached.
 * AttachChildControls finds the delete button by DeleteButtonId and wires its click. DataBind
 * hides the form when there is no comment or the user lacks the feedback-delete permission, and
 * adds a browser confirm prompt. The click handler validates, checks permission again, deletes the
 * post and then runs SuccessActions with it.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.MediaGalleries.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	public class DeleteMediaGalleryPostFeedbackForm : WrappedFormBase
	{
		public IButton DeleteButton;

		private Actions _successActions;

		[PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false), Description("Defines the action to take after the form is processed successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set
			{
				// Swapping the value replaces the old Actions child control, so only the current
				// one stays in Controls.
				if (_successActions != null) Controls.Remove(_successActions);
				_successActions = value;
				if (_successActions != null) Controls.Add(_successActions);
			}
		}

		public String DeleteButtonId
		{
			// Stored in ViewState so the value survives postbacks, and read as an empty string
			// when never set.
			get { return (String) ViewState["DeleteButtonId"] ?? String.Empty; }
			set { ViewState["DeleteButtonId"] = value; }
		}

		public String ConfirmationResourceName
		{
			get { return (String) ViewState["ConfirmationResourceName"] ?? String.Empty; }
			set { ViewState["ConfirmationResourceName"] = value; }
		}

		public String ConfirmationResourceFile
		{
			get { return (String) ViewState["ConfirmationResourceFile"] ?? String.Empty; }
			set { ViewState["ConfirmationResourceFile"] = value; }
		}

		public String ConfirmationText
		{
			get { return (String)ViewState["ConfirmationText"] ?? String.Empty; }
			set { ViewState["ConfirmationText"] = value; }
		}

		private MediaGalleryPost _postComment;

		public override object DataSource
		{
			get
			{
				// Looked up from the page context only once; later reads return the cached
				// comment.
				if (_postComment == null)
					_postComment = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostFeedback(this);
				return _postComment;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost comment = value as MediaGalleryPost;
					// Only posts of type Comment are accepted, and anything else throws
					// InvalidCastException.
					if (comment.MediaGalleryPostType != MediaGalleryPostType.Comment)
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type Comment");
					_postComment = comment;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}

		protected override void AttachChildControls()
		{
			DeleteButton = MediaGalleryControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
			// The button is required, and a missing or wrong ID stops the control with
			// InvalidOperationException.
			if (DeleteButton == null)
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteMediaGalleryPostForm");
			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}

        public override void DataBind()
        {
            base.DataBind();

	        MediaGalleryPost post = DataSource as MediaGalleryPost;
	        if (post == null)
	        {
	            AutomatedVisible = false;
				return;
	        }
			// Uses the post's loaded Section when it is a MediaGallery, otherwise fetches the
			// gallery by SectionID.
			MediaGallery mediaGallery = post.Section as MediaGallery ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(post.SectionID);
			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
			if (! Permissions.ValidatePermissions(mediaGallery, Permission.MediaGalleryPostFeedback_Delete, context.User))
			{
				AutomatedVisible = false;
		        return;
			}
			// A resource-based message takes precedence: once it is set, the return skips
			// ConfirmationText entirely.
			if (!String.IsNullOrEmpty(ConfirmationResourceName))
			{
				// The encoded text goes inside a single-quoted JavaScript string, and a false
				// result from confirm cancels the click before it posts back.
				DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
				return;
			}
			if (!String.IsNullOrEmpty(ConfirmationText))
			{
				DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
			}
		}

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Stops if the button triggers validation and the page is invalid, or if the form's
            // own IsValid check fails.
            if ((DeleteButton.CausesValidation && !Page.IsValid) || ! IsValid())
                return;

			MediaGalleryPost post = DataSource as MediaGalleryPost;
			if (post == null)
			{
				AutomatedVisible = false;
				return;
			}
			MediaGallery mediaGallery = post.Section as MediaGallery ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(post.SectionID);
			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
			// The permission is checked again at click time, not only when binding, before the
			// delete runs.
			Permissions.AccessCheck(mediaGallery, Permission.MediaGalleryPostFeedback_Delete, context.User);
			MediaGalleryPosts.Delete(post);

			// Success actions receive the post that was just deleted.
			if (SuccessActions != null)
				SuccessActions.Execute(this, post);
		}
	}
}
