/*
 * Adapts the generic attachment subform to weblog posts. Committing turns a temporary upload into
 * the post's attachment for the current user, and removing deletes the post's attachment. The
 * upload URL is the hub's endpoint when the section has a hub, otherwise the section's own
 * endpoint. The subform is enabled when the user holds either file-management or
 * attachment-creation permission on the section.
 */
using System;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{
	public class WeblogPostAttachmentSubForm : PostAttachmentSubForm
	{


		protected override void CommitAttachment( Section section, CommunityServer.Components.Post post, string filename, Guid tempoaryAttachmentGuid )
		{
			WeblogAttachmentSettings attachmentConfig = WeblogConfiguration.Instance().AttachmentSettings;
			// The temporary upload is identified by its guid and bound to the post id, section id
			// and current user id.
			PostAttachments.ToggleTemporary( tempoaryAttachmentGuid, filename, post.PostID, section.SectionID, WeblogControlUtility.Instance().GetCurrentCSContext( Page ).User.UserID );
		}

		protected override void RemoveAttachment( Section section, CommunityServer.Components.Post post )
		{
			PostAttachments.Delete( post.PostID );
		}

		protected override string GetUploadAttachmentUrl( Section section, CommunityServer.Components.Post post )
		{
		    if (section.Hub != null)
		    {
				return BlogUrls.Instance().HubPostUploadAttachment(section.Hub.ApplicationKey);
		    }

			return BlogUrls.Instance().UploadAttachment( section.SectionID );
		}

		protected override bool EnableSubForm( Section section, CommunityServer.Components.Post post )
		{
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext( Page );
		    return Permissions.ValidatePermissions(section, Permission.Profile_FileManagement, csContext.User)
		           || Permissions.ValidatePermissions(section, Permission.Weblog_CreateAttachments, csContext.User);
		}
	}
}
