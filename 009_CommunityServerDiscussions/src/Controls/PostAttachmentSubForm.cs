/*
 * Forum version of the attachment sub-form. It commits and deletes attachments through the forum
 * Posts class and builds the upload URL from the section or its hub. Whether the form is enabled
 * depends on admin status, the attachments setting and the user's permissions.
 */
using System;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using Post=CommunityServer.Components.Post;
using Section=CommunityServer.Components.Section;

namespace CommunityServer.Discussions.Controls
{

	/// <summary>
	/// Handles the attachment of a file to a forum post
	/// </summary>
	public class PostAttachmentSubForm : CommunityServer.Controls.PostAttachmentSubForm
	{

		protected override void CommitAttachment(Section section, Post post, string filename, Guid tempoaryAttachmentGuid)
		{
			// The post must be a ForumPost or the cast throws. The temporary attachment GUID, the
			// file name and the current user's ID go to Posts.UpdatePost.
			CommunityServer.Discussions.Components.Posts.UpdatePost((ForumPost)post, tempoaryAttachmentGuid, filename, ForumControlUtility.Instance().GetCurrentCSContext(Page).User.UserID);
		}

		protected override void RemoveAttachment(Section section, Post post)
		{
			CommunityServer.Discussions.Components.Posts.DeleteAttachment((ForumPost)post);
		}

		protected override string GetUploadAttachmentUrl(Section section, Post post)
		{
			// A section that belongs to a hub uploads through the hub's application key instead of
			// the section ID.
			if (section.Hub != null)
				return ForumUrls.Instance().HubPostUploadAttachment(section.Hub.ApplicationKey);
			return ForumUrls.Instance().UploadAttachment(section.SectionID);
		}

		protected override bool EnableSubForm(Section section, Post post)
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Forum administrators always get the form. Other users need attachments enabled in
			// the forum configuration plus create or edit permission on the section.
			return context.User.IsForumAdministrator || (ForumConfiguration.Instance().EnableAttachments && (Permissions.ValidatePermissions(section, Permission.ForumPost_Create, context.User) || Permissions.ValidatePermissions(section, Permission.ForumPost_Edit, context.User)));
		}
	}
}
