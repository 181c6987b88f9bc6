/*
 * Handles a request to step from one gallery post to the next or previous one by redirecting the
 * browser to that post's page. The direction comes from the NavType request value and the starting
 * post from the PostID query string. Neighbouring IDs come from MediaGalleryPosts, and a neighbour
 * that is not a file post is replaced by its parent post. Any request that ends without a redirect
 * falls through to an exception.
 */
namespace CommunityServer.MediaGalleries.Components
{
	using System;

	using System.Web;
	using System.Web.Caching;
	
	using CommunityServer.Components;

	public class MediaGalleryPostNavigationHandler : IHttpHandler
	{
		#region IHttpHandler Members

		public MediaGalleryPostNavigationHandler()
		{

		}

		public void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;

			// Enum.Parse throws when NavType is absent or is not a name of
			// MediaGalleryPostNavigationType.
			MediaGalleryPostNavigationType navType = (MediaGalleryPostNavigationType)Enum.Parse(typeof(MediaGalleryPostNavigationType), context.Request["NavType"]);
			int currentPostID = csContext.GetIntFromQueryString("PostID", -1);

			if ( currentPostID != 0 )
			{
				MediaGalleryPost currentPost = MediaGalleryPosts.GetMediaGalleryPost(currentPostID);
				if (currentPost != null)
				{
					switch (navType)
					{
						case MediaGalleryPostNavigationType.Next:
						{
							MediaGalleryPost nextPost = MediaGalleryPosts.GetMediaGalleryPost( MediaGalleryPosts.GetNextPostID(currentPost.PostID) );

							if (nextPost != null && nextPost.MediaGalleryPostType != MediaGalleryPostType.File)
							{
								nextPost = MediaGalleryPosts.GetMediaGalleryPost(nextPost.ParentID);
							}

							if (nextPost != null)
							{
								// The current post's section decides between the standalone
								// gallery URL and the hub URL.
								if (currentPost.Section.Hub == null)
									context.Response.Redirect(MediaGalleryUrls.Instance().ViewMediaGalleryPost(nextPost.Section.ApplicationKey, nextPost.PostID));
								else
									context.Response.Redirect(MediaGalleryUrls.Instance().HubMediaGalleryPost(nextPost.Section.Hub.ApplicationKey, nextPost.PostID));
							}

							break;
						}
						case MediaGalleryPostNavigationType.Previous:
						{
							MediaGalleryPost prevPost = MediaGalleryPosts.GetMediaGalleryPost( MediaGalleryPosts.GetPreviousPostID(currentPost.PostID) );

							if (prevPost != null && prevPost.MediaGalleryPostType != MediaGalleryPostType.File)
							{
								prevPost = MediaGalleryPosts.GetMediaGalleryPost(prevPost.ParentID);
							}

							if (prevPost != null)
							{
								if (currentPost.Section.Hub == null)
									context.Response.Redirect(MediaGalleryUrls.Instance().ViewMediaGalleryPost(prevPost.Section.ApplicationKey, prevPost.PostID));
								else
									context.Response.Redirect(MediaGalleryUrls.Instance().HubMediaGalleryPost(prevPost.Section.Hub.ApplicationKey, prevPost.PostID));
							}

							break;
						}
					}

				}
			}

			// Response.Redirect with one argument ends the response, so this line is reached only
			// when no target post was found.
			throw new CSException(CSExceptionType.Unknown);
		}


		public bool IsReusable
		{
			get { return false; }
		}

		#endregion

	}
}
