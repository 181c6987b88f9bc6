/*
 * Decides whether the current user may read a stored attachment file. It follows the storage path
 * back to a post ID, then to the attachment, its section and the application's post. Read access
 * is granted only if that post passes a View or Read permission check.
 */
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public class PostAttachmentFileAccessValidator : ICentralizedFileAccessValidator
	{
		public bool CurrentUserHasAccess(string fileStoreKey, string path, string fileName)
		{
			// Reverses PostAttachments.MakePath by removing the separators; for example,
			// "00/00/01/23/45" becomes "0000012345", which parses to 12345.
			int postId = int.Parse(path.Replace(CentralizedFileStorageProvider.DirectorySeparator.ToString(), ""));
			PostAttachment attachment = PostAttachments.GetPostAttachtment(postId);

			if (attachment == null)
				return false;

			SectionQuery sectionQuery = new SectionQuery();
			sectionQuery.SectionID = attachment.SectionID;
			List<Section> sections = Sections.GetSections(sectionQuery, CSContext.Current, true, false).SectionList;

			if (sections.Count == 0)
				return false;

			ILegacyApplication legacyApp = (ApplicationSet.Applications[sections[0].ApplicationType] as ILegacyApplication);
			Post post = null;

			if (legacyApp != null)
				post = legacyApp.GetPost(postId);

			// The check asks for View and Read together on the first section returned, with the
			// current user and the post.
			return (post != null && sections[0] != null && Permissions.ValidatePermissions(sections[0], Permission.View | Permission.Read, CSContext.Current.User, post));
		}
	}
}
