/*
 * Sends email notifications when media gallery posts are saved, sending at most one set of emails
 * per post within the current CSContext. Init attaches csa_PostPostUpdate to the application's
 * PostPostUpdate event. The handler ignores anything that is not a MediaGalleryPost. It then
 * branches on post type: comments notify via the parent post and send tracking mail, and files
 * send a post notification. ProcessCommentEmail and ProcessFileEmail each keep their own list of
 * post IDs in CSContext.Current.Items, so a repeated update of the same post in that context sends
 * nothing more.
 */
using System;
using System.Collections;
using CommunityServer.Components;
using System.Xml;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryEmailNotificationModule : ICSModule
	{
		#region ICSModule
		public MediaGalleryEmailNotificationModule()
		{

		}

		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PostPostUpdate += new CSPostEventHandler(csa_PostPostUpdate);
		}
		#endregion

		private void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
		{
			// The "as" cast returns null for other IContent types, so those updates pass through
			// without any email.
			MediaGalleryPost post = content as MediaGalleryPost;
			if (post != null)
			{
				switch(post.MediaGalleryPostType)
				{
					case MediaGalleryPostType.Comment:
						if (ProcessCommentEmail(post))
						{
							// The comment's ParentID loads the file post it belongs to. That
							// post's EnableCommentNotification decides whether the owner is
							// notified, and the post is also handed to the tracking mail.
							MediaGalleryPost f = MediaGalleryPosts.GetMediaGalleryPost(post.ParentID);
							if(f.EnableCommentNotification)
								MediaGalleriesEmailsProvider.Instance().MediaGalleryCommentNotification(post, f);
							// Tracking mail goes out only for approved comments, but the comment
							// notification above does not depend on approval.
							if (post.IsApproved) {
								MediaGalleriesEmailsProvider.Instance().MediaGalleryPostTracking(post, f);
							}
						}
						break;
					case MediaGalleryPostType.File:
						if(ProcessFileEmail(post))
							if(post.EnableMediaGalleryPostNotification)
								MediaGalleriesEmailsProvider.Instance().MediaGalleryPostNotification(post);
						break;
				}
			}
		}

		private bool ProcessCommentEmail(MediaGalleryPost c)
		{
			CSContext context = CSContext.Current;
			// The key is separate from the file list's key, so a comment and a file with the same
			// PostID never block each other. For example, the first call for PostID 42 adds 42 and
			// returns true, and a later call in the same context returns false.
			ArrayList list = (ArrayList)context.Items["MediaGalleryCommentNotifications"];

			if(list == null)
				list = new ArrayList();

			if(list.Contains(c.PostID))
				return false;

			list.Add(c.PostID);
			// Storing the list back is needed on the first call, when the list was just created
			// and is not yet in Items.
			context.Items["MediaGalleryCommentNotifications"] = list;

			return true;
		}

		private bool ProcessFileEmail(MediaGalleryPost e)
		{
			CSContext context = CSContext.Current;
			ArrayList list = (ArrayList)context.Items["MediaGalleryMediaGalleryPostNotifications"];

			if(list == null)
				list = new ArrayList();

			if(list.Contains(e.PostID))
				return false;

			list.Add(e.PostID);
			context.Items["MediaGalleryMediaGalleryPostNotifications"] = list;

			return true;
		}
	}
}
