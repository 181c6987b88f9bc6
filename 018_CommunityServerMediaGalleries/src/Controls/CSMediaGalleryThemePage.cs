/*
 * Theme page base for media gallery pages. It presents the base page's current section and post as
 * gallery types, reports the gallery application type, and builds gallery thread queries that the
 * base class fills in.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System.Web;
	using MediaGalleries = CommunityServer.MediaGalleries.Components;

	public class CSMediaGalleryThemePage : CommunityServer.Controls.CSThemePageBase
	{
		#region Instance Variables

		private MediaGalleries.MediaGalleryConfiguration _mediaGalleryConfiguration;

		#endregion Instance Variables

		#region Properties

		public MediaGalleries.MediaGallery CurrentMediaGallery
		{
			get
			{
				// The as-cast yields null when the current section is not a gallery;
				// CurrentMediaGalleryPost behaves the same way for posts.
				return CurrentSection as MediaGalleries.MediaGallery;
			}
		}

		public MediaGalleries.MediaGalleryPost CurrentMediaGalleryPost
		{
			get
			{
				return CurrentPost as MediaGalleries.MediaGalleryPost;
			}
		}

		public override CommunityServer.Components.ApplicationType CurrentApplicationType
		{
			get
			{
				return CommunityServer.Components.ApplicationType.MediaGallery;
			}
		}

		public string GetPostUrl(MediaGalleries.MediaGalleryPost post)
		{
			return MediaGalleries.MediaGalleryUrls.Instance().ViewMediaGalleryPost(post.Section.ApplicationKey, post.PostID);
		}

		public MediaGalleries.MediaGalleryConfiguration MediaGalleryConfiguration
		{
			get
			{
				// Looked up once per page instance and reused afterwards.
				if (_mediaGalleryConfiguration == null)
				{
					_mediaGalleryConfiguration = MediaGalleries.MediaGalleryConfiguration.Instance();
				}
				return _mediaGalleryConfiguration;
			}
		}

		public override CommunityServer.Components.ThreadQuery GetCurrentThreadQuery()
		{
			MediaGalleries.MediaGalleryThreadQuery query = new MediaGalleries.MediaGalleryThreadQuery();
			// A gallery query is created here so that PopulateCurrentThreadQuery fills a
			// MediaGalleryThreadQuery rather than the base type.
			PopulateCurrentThreadQuery(query);
			return query;
		}

		#endregion Properties
	}
}
