/*
 * Form control that deletes the current media gallery file post. DataSource returns an assigned
 * post or, lazily, the current post from the page context. AttachChildControls must find the
 * button named by DeleteButtonId and wires its click. DataBind hides the form when there is no
 * post or the user lacks delete permission. On click, the handler validates the page and the form,
 * checks access again, deletes the post, then runs any SuccessActions with it.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using CommunityServer.Components;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class DeleteMediaGalleryPostForm : WrappedFormBase
	{
		private CommunityServer.Controls.IButton DeleteButton;
		private Actions _successActions;
		/// <summary>
		/// Defines the collection of actions to take upon successful deletion of the post
		/// </summary>
		[Browsable(false), DefaultValue((String)null), Description("Defines the action to take after the form is processed successfully"), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual Actions SuccessActions
		{
			get
			{ return _successActions; }
			set
			{
				// Swapping actions removes the old child control first, so only the current
				// Actions instance stays in the control tree.
				if ( _successActions != null )
					this.Controls.Remove(_successActions);

				_successActions = value;

				if ( _successActions != null )
					this.Controls.Add(_successActions);
			}
		}

		public string DeleteButtonId
		{
			get
			{ return (string)(ViewState["DeleteButtonId"] ?? string.Empty); }
			set
			{ ViewState["DeleteButtonId"] = value; }
		}

		private MediaGalleryPost _post = null;

		public override object DataSource
		{
			get
			{
				// The post is fetched once from the page context and cached in the field. A null
				// result is looked up again on the next read.
				if ( _post == null )
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);

				return _post;
			}
			set
			{
				if ( value is MediaGalleryPost )
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Assigned posts must be of type File. Any other post type, and any non-post
					// value including null, throws InvalidCastException.
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File)
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
					
					_post = post;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}

		/// <summary>
		/// Adds the <see cref="SuccessActions"/> to the control
		/// </summary>
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				this.Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}
	
		/// <summary>
		/// Attach the submit button's click event to the <see cref="Form_Submit"/> method
		/// </summary>
		protected override void AttachChildControls()
		{
			this.DeleteButton = MediaGalleryControlUtility.Instance().FindButtonControl(this, this.DeleteButtonId);

			// The form cannot act without its delete button, so binding fails with
			// InvalidOperationException when the ID matches no IButton.
			if (this.DeleteButton == null)
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteMediaGalleryPostForm");

			// The click handler is wired when the child controls are attached, so DeleteButtonId
			// must be set before that point.
			this.DeleteButton.Click += DeleteButton_Click;
		}

		public override void DataBind()
		{
			MediaGalleryPost post = this.DataSource as MediaGalleryPost;
			if ( post == null )
			{
				base.AutomatedVisible = false;
				return;
			}
				
			// The post's own Section is used when it is set; otherwise the gallery is loaded by
			// SectionID.
			MediaGallery mediaGallery = (MediaGallery)post.Section ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery( post.SectionID );
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			
			// if user doesn't have permission to delete, don't render anything
			if (!Permissions.ValidatePermissions(mediaGallery, Permission.Gallery_DeletePosts_Content, csContext.User, post) )
			{
				// A user without delete permission sees nothing, and base.DataBind is skipped.
				base.AutomatedVisible = false;
				return;
			}

			base.DataBind();
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// validate
			if ((this.DeleteButton.CausesValidation && !this.Page.IsValid) || (!IsValid()))
				return;

			MediaGalleryPost post = this.DataSource as MediaGalleryPost;
			if ( post == null )
				return;

			// The post and gallery are resolved again here, and AccessCheck runs before Delete, so
			// the permission is enforced on the action itself and not only on whether the form is
			// visible.
			MediaGallery mediaGallery = (MediaGallery)post.Section ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery( post.SectionID );
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			
			// finish validating authorization
			Permissions.AccessCheck(mediaGallery, Permission.Gallery_DeletePosts_Content, csContext.User, post);

			// perform action
			CommunityServer.MediaGalleries.Components.MediaGalleryPosts.Delete(post);
			// execute actions
			if (SuccessActions != null)
				this.SuccessActions.Execute(this, post);
		}
	}
}
