/*
 * Upload form that checks an attachment's file name against two sets of rules before it is
 * accepted. The site-wide attachment settings come first, then the current media gallery's allowed
 * and restricted extensions. A failed check fills message with a localized text that lists the
 * relevant extensions.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.MediaGalleries.Controls
{
	public class UploadPostAttachmentForm : UploadPostAttachmentFormBase
	{
		private CommunityServer.MediaGalleries.Components.MediaGallery _mediaGallery;

		/// <summary>
		/// Gets/Sets The MediaGallery to for which the feedback form will be loaded
		/// </summary>
		public override object DataSource
		{
			get
			{
				// Lazy lookup of the gallery from the page context unless one was assigned before.
				if (_mediaGallery == null)
					_mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
				return _mediaGallery;
			}
			set
			{
				if (value is CommunityServer.MediaGalleries.Components.MediaGallery)
				{
					this._mediaGallery = value as CommunityServer.MediaGalleries.Components.MediaGallery;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGallery object");
			}
		}


		protected override bool IsFileValid(string filename, bool isRemote, int fileSizeBytes, ref string message)
		{
			CommunityServer.MediaGalleries.Components.MediaGallery mediaGallery = this.DataSource as CommunityServer.MediaGalleries.Components.MediaGallery;
			// With no gallery to check against, every file is rejected, and message is left
			// unchanged.
			if (mediaGallery == null)
				return false;

			CommunityServer.Components.CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

			CommunityServer.MediaGalleries.Components.MediaGalleryAttachmentSettings attSettings =
				CommunityServer.MediaGalleries.Components.MediaGalleryConfiguration.GetConfig().AttachmentSettings;

			// The site-wide extension check applies only when ValidateExtensions is on, and media
			// gallery administrators skip it.
			if (attSettings.ValidateExtensions && !context.User.IsMediaGalleryAdministrator && !attSettings.ValidationRegex.IsMatch(filename))
			{
				message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension"),
										string.Join(", ", attSettings.Extensions.Split(',')));
				return false;
			}

			// Gallery rules apply to everyone, administrators included.
			if (!mediaGallery.IsFilenameValid(filename))
			{
				// The message depends on which extension lists are set: only allowed, only
				// restricted, or both.
				if (string.IsNullOrEmpty(mediaGallery.RestrictedFileExtensions) || string.IsNullOrEmpty(mediaGallery.AllowedFileExtensions))
				{
					// For example, Allowed "jpg,gif" with no restricted list gives the plain
					// invalid-extension message listing "jpg, gif".
					if (string.IsNullOrEmpty(mediaGallery.RestrictedFileExtensions))
						message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension"),
												string.Join(", ", mediaGallery.AllowedFileExtensions.Split(',')));
					else
						message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension_Deny"),
												string.Join(", ", mediaGallery.RestrictedFileExtensions.Split(',')));
				}
				else
				{
					message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension_AllowAndDeny"),
											string.Join(", ", mediaGallery.AllowedFileExtensions.Split(',')),
											string.Join(", ", mediaGallery.RestrictedFileExtensions.Split(',')));
				}
				return false;
			}

			return true;
		}
	}
}
