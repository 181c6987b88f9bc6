/*
 * Writes activity-log messages when a new media gallery, or a new approved post or comment in one,
 * is created. Init subscribes two handlers to the application's post-update and section-update
 * events. Each handler acts only on MediaGallery items in the Create state. Galleries outside a
 * hub must pass an anonymous-user Section_Access check before anything is logged. Post events
 * split on ParentID into LogComment or LogPost, which log site-wide or under the owning hub's
 * section ID.
 */
using System;
using System.Text;
using System.Xml;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Messages;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryActivityLogModule : ICSModule
	{
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PostPostUpdate +=new CSPostEventHandler(csa_PostPostUpdate);
			csa.PostSectionUpdate +=new CSSectionEventHandler(csa_PostSectionUpdate);
		}

		/// <summary>
		/// Logs a newly created gallery only if anonymous users can access it and it has no hub.
		/// </summary>
		protected void csa_PostSectionUpdate(Section section, CSEventArgs e)
		{
			if (e.ApplicationType != ApplicationType.MediaGallery || e.State != ObjectState.Create)
				return;

			MediaGallery media = section as MediaGallery;
			if (media == null || !Permissions.ValidatePermissions(media, Permission.Section_Access, Users.GetAnonymousUser(true)))
				return;

			if (media.Hub != null)
				return;

			ActivityMessage m = new ActivityMessage(ActivityMessageType.NewMediaGallery);
			// The author is the user named by the first entry of OwnerArray; with no owners,
			// Author keeps whatever the ActivityMessage constructor gave it.
			if (media.OwnerArray != null && media.OwnerArray.Length > 0)
				m.Author = Users.GetUser(media.OwnerArray[0]);

			m.DateCreated = DateTime.Now;
			// Format arguments are {0} author display name, {1} author profile URL, {2} gallery
			// name and {3} gallery URL; the timestamp is the current time, not a stored date.
			m.Body = String.Format(ResourceManager.GetString("ActivityMessage_NewMediaGallery"), m.Author.DisplayName, SiteUrls.Instance().UserProfile(m.Author.Username), media.Name, media.Url);

			m.LogActivity();
		}

		protected void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
		{
			if (e.ApplicationType != ApplicationType.MediaGallery || e.State != ObjectState.Create)
				return;

			MediaGalleryPost mgp = content as MediaGalleryPost;
			if (mgp == null || !mgp.IsApproved)
				return;

			MediaGallery mg = mgp.Section as MediaGallery;
			// Hub galleries skip the anonymous access check below, so their posts are logged even
			// when anonymous users cannot see the gallery.
			bool isHub = (mg != null && mg.Hub != null);
			if (mg == null || (!isHub && !Permissions.ValidatePermissions(mg, Permission.Section_Access, Users.GetAnonymousUser(true))))
				return;

			if (isHub && mgp.GetBool("FromEvolution", false))
				// hack for migration from evolution
				return;

			// A positive ParentID marks a reply to another post, so it is logged as a comment;
			// zero or less is a top-level post.
			if (mgp.ParentID > 0)
				LogComment(mgp);
			else
				LogPost(mgp);
		}

		private void LogComment(MediaGalleryPost post)
		{
			ActivityMessage m = new ActivityMessage(ActivityMessageType.NewMediaGalleryComment);
			// The author is resolved in order: the attached User object, then a lookup by
			// Username, then a lookup by AuthorID.
			if (post.User != null)
				m.Author = post.User;
			else if (!String.IsNullOrEmpty(post.Username))
				m.Author = Users.GetUser(post.Username);
			else
				m.Author = Users.GetUser(post.AuthorID, true);

			string parentTroveId = String.Empty;
			string parentUrl = String.Empty;
			// Uses the already loaded Section when present, otherwise fetches the gallery by
			// SectionID.
			MediaGallery blog = post.Section == null ? MediaGalleries.GetMediaGallery(post.SectionID) : post.Section as MediaGallery;
			MediaGalleryPost parent = MediaGalleryPosts.GetMediaGalleryPost(post.ParentID);
			if (parent != null)
			{
				// If the parent's author is not found, the parent name and URL arguments stay
				// empty strings.
				User parentUser = Users.GetUser(parent.AuthorID, false);
				if (parentUser != null)
				{
					parentTroveId = parentUser.DisplayName;
					parentUrl = SiteUrls.Instance().UserProfile(parentUser.Username);
				}
			}
			m.DateCreated = post.PostDate;
            // Format arguments are {0} author name, {1} author profile URL, {2} parent subject,
            // {3} comment URL, {4} parent author profile URL and {5} parent author display name.
            m.Body = String.Format(ResourceManager.GetString("ActivityMessage_NewMediaGalleryComment"), m.Author.DisplayName, SiteUrls.Instance().UserProfile(m.Author.Username), parent.Subject, post.ViewPostURL, parentUrl, parentTroveId);

			// A gallery without a hub logs to the general activity stream; a hub gallery logs
			// under the hub's SectionID.
			if (blog.Hub == null)
				m.LogActivity();
			else
				m.LogActivity(blog.Hub.SectionID);
		}

		private void LogPost(MediaGalleryPost post)
		{
			ActivityMessage m = new ActivityMessage(ActivityMessageType.NewMediaGalleryPost);
			if (post.User != null)
				m.Author = post.User;
			else if (!String.IsNullOrEmpty(post.Username))
				m.Author = Users.GetUser(post.Username);
			else
				m.Author = Users.GetUser(post.AuthorID, true);

			MediaGallery blog = post.Section == null ? MediaGalleries.GetMediaGallery(post.SectionID) : post.Section as MediaGallery;

			m.DateCreated = post.PostDate;
			// Format arguments are {0} author name, {1} author profile URL, {2} post subject, {3}
			// post URL, {4} gallery URL and {5} gallery name.
			m.Body = String.Format(ResourceManager.GetString("ActivityMessage_NewMediaGalleryPost"), m.Author.DisplayName, SiteUrls.Instance().UserProfile(m.Author.Username), post.Subject, post.ViewPostURL, blog.Url, blog.Name);

			if (blog.Hub == null)
				m.LogActivity();
			else
				m.LogActivity(blog.Hub.SectionID);
		}
	}
}
