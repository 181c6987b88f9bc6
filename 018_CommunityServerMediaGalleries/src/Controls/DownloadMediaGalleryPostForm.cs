/*
 * Form control that releases a gallery file post for download, optionally behind a disclaimer.
 * DataBind finds the post, checks access and, when the gallery has no disclaimer, runs the accept
 * path straight away; otherwise the page shows the buttons found by AcceptButtonId and
 * DeclineButtonId. Accepting checks access again, logs the download for the current user and
 * redirects to the attachment URL. Declining runs the configured DeclinedActions against the post.
 * A missing post hides the control.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System;

	using System.Security;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using CommunityServer.Configuration;
	using CommunityServer.Controls;
	using CommunityServer.Components;

	using CommunityServer.MediaGalleries.Components;

	public class DownloadMediaGalleryPostForm : CommunityServer.Controls.WrappedFormBase
	{
		#region Instance Variables

		private IButton AcceptButton;
		private IButton DeclineButton;
		/// <summary>
		/// Child control run on decline; the DeclinedActions setter keeps it in Controls.
		/// </summary>
		private Actions _declinedActions;

		private MediaGalleryPost _post = null;

		#endregion

		#region Properties

		public string AcceptButtonId
		{
			get
			{
				return (string)(ViewState["AcceptButtonId"]) ?? string.Empty;
			}
			set
			{
				ViewState["AcceptButtonId"] = value;
			}
		}

		public string DeclineButtonId
		{
			get
			{
				return (string)(ViewState["DeclineButtonId"]) ?? string.Empty;
			}
			set
			{
				ViewState["DeclineButtonId"] = value;
			}
		}

		[
		Description("Defines the action to take if the download disclaimer is declined"),
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue((string)null)
		]
		public virtual Actions DeclinedActions
		{
			get
			{
				return _declinedActions;
			}
			set
			{
				// The previous actions control is removed before the new one is added, so
				// replacing the value leaves only the new one among the child controls.
				if ( _declinedActions != null )
				{
					this.Controls.Remove( _declinedActions );
				}

				_declinedActions = value;

				if ( _declinedActions != null )
				{
					this.Controls.Add( _declinedActions );
				}
			}
		}

		public override object DataSource
		{
			get
			{
				// Resolved from the page context on first read and cached in _post. The setter
				// accepts only file posts and throws for other post types, other objects and null.
				if ( _post == null )
				{
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				}

				return _post;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File )
					{
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
					}

					_post		= post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
				}
			}
		}

		#endregion


		#region Event Handlers

		protected override void AddPropertyControls()
		{
			if (DeclinedActions != null)
			{
				Controls.Add( DeclinedActions );
			}
			base.AddPropertyControls();
		}

		protected override void AttachChildControls( )
		{
			AcceptButton	= MediaGalleryControlUtility.Instance().FindButtonControl(this, AcceptButtonId);
			DeclineButton	= MediaGalleryControlUtility.Instance().FindButtonControl(this, DeclineButtonId);

			// The accept button is required; the decline button is optional and is only wired up
			// when found.
			if ( AcceptButton == null )
			{
				throw new InvalidOperationException("AcceptButtonId must be a valid IButton control to render a DownloadMediaGalleryPostForm");
			}
			
			AcceptButton.Click		+= new EventHandler(AcceptButton_Click);

			if ( DeclineButton != null )
			{
				DeclineButton.Click		+= new EventHandler(DeclineButton_Click);
			}
		}

		private void DeclineButton_Click(object sender, EventArgs e)
		{
			if ( ( DeclineButton.CausesValidation && !this.Page.IsValid ) || !IsValid() )
			{
				return;
			}

			if ( DeclinedActions != null )
			{
				DeclinedActions.Execute(this, DataSource);
			}
		}

		private void AcceptButton_Click(object sender, EventArgs e)
		{
			// Validation runs only on postback; when DataBind calls this handler on a first
			// request, the page has not been validated.
			if (Page.IsPostBack)
			{
				if ( ( AcceptButton.CausesValidation && !this.Page.IsValid ) || !IsValid() )
				{
					return;
				}
			}

			MediaGalleryPost post = DataSource as MediaGalleryPost;

			if ( post == null )
			{
				this.AutomatedVisible = false;
				return;
			}

			// The cast applies to post.Section; when the post carries no section, the gallery is
			// loaded by SectionID.
			MediaGallery mediaGallery = (MediaGallery)post.Section ?? MediaGalleries.GetMediaGallery(post.SectionID);


			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

			// Access is checked again here because this handler also runs on a button postback,
			// not only from DataBind.
			AccessCheck(post, mediaGallery, context);

			UserDownloads.LogDownload(context.User.UserID, post.PostID);

			Page.Response.Clear( );
			Page.Response.ClearHeaders( );
			// Redirect sets the location without ending the response; Response.End then stops page
			// processing so nothing else is written.
			Page.Response.Redirect( post.Attachment.Url, false );
			Page.Response.End( );
		}

		public override void DataBind()
		{
			base.DataBind();
			
			MediaGalleryPost post = DataSource as MediaGalleryPost;

			if ( post == null )
			{
				this.AutomatedVisible = false;
				return;
			}

			MediaGallery mediaGallery = (MediaGallery)post.Section ?? MediaGalleries.GetMediaGallery(post.SectionID);
			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

			AccessCheck(post, mediaGallery, context);

			// Without a disclaimer the download starts during data binding, with no button click.
			if ( !mediaGallery.EnableDisclaimer )
			{
				AcceptButton_Click(this, new EventArgs());
			}
		}
		#endregion

		#region Overridable Methods
		protected virtual void AccessCheck(MediaGalleryPost post, MediaGallery mediaGallery, CSContext csContext)
		{
			// A referrer from another host is refused unless the gallery allows external links;
			// requests with no referrer pass this check. The Download permission check for the
			// current user follows.
			if ( Page.Request.UrlReferrer != null
				&& Page.Request.Url.Host != Page.Request.UrlReferrer.Host
				&& !mediaGallery.EnableExternalLinks )
			{
				throw new CSException( CSExceptionType.AccessDenied, "External links to downloads are currently restricted." );
			}

			Permissions.AccessCheck( mediaGallery, Permission.Download, csContext.User, post );
		}
		#endregion

	}
}
