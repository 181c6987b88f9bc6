/*
 * Looks up a localized string by name in the media gallery resource file "MediaGallery.xml".
 */
namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryResourceManager
	{
		private MediaGalleryResourceManager() { }
		public static string GetString(string name)
		{
			return CommunityServer.Components.ResourceManager.GetString(name, "MediaGallery.xml");
		}
	}
}
