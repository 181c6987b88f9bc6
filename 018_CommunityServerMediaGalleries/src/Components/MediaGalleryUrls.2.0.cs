/*
 * Enums for stepping between gallery posts and choosing post lists, plus the query-string key for
 * a gallery application.
 */
using System.Web;
using System.Web.Security;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public enum MediaGalleryPostNavigationType : int 
	{ 
		Previous = 0, 
		Next = 1,
	}

	public enum MediaGalleryPostListType : int 
	{ 
		Recent = 0, 
		MediaGallery = 1, 
	}

	public static class MediaGalleryQueryStringProperties
	{
		public const string ApplicationKey = "GalleryApp";
	}
}
