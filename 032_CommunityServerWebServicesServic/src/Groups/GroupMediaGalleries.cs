using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Controls;

namespace CommunityServer.WebServices.Services.Groups
{
	/// <summary>
	/// Service class for managing groups and media galleries
	/// </summary>
	public class GroupMediaGalleries
	{
		/// <summary>
		/// Returns the information for the media galleries component
		/// </summary>
		/// <param name="hub">The hub to retrieve the information from</param>
		/// <returns>GroupMediaGalleryInfoSerialized object</returns>
        public static WebServices.Serialization.Groups.GroupMediaGalleryInfoSerialized GetGroupMediaGalleryInfo(Hub hub)
        {
            return GetGroupMediaGalleryInfo(hub, new WebServices.Serialization.Groups.GroupMediaGalleryInfoSerialized());
        }


		/// <summary>
		/// Returns the information for the media galleries component
		/// </summary>
		/// <param name="hub">The hub to retrieve the information from</param>
		/// <returns>GroupMediaGalleryInfoSerialized object</returns>
        public static WebServices.Serialization.Groups.GroupMediaGalleryInfoSerialized GetGroupMediaGalleryInfo(Hub hub, WebServices.Serialization.Groups.GroupMediaGalleryInfoSerialized info)
        {
            WebServices.Serialization.Common.ServiceUrls su = new WebServices.Serialization.Common.ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Endpoint = su.GroupMediaGalleryUrl(hub.SectionID);

            MediaGallery mg = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;

            info.Enabled = (mg != null) ? mg.IsActive : false;

            return info;
        }

		/// <summary>
		/// Returns the information for the media galleries component
		/// </summary>
		/// <param name="hub">The hub to retrieve the information from</param>
		/// <returns>GroupMediaGallerySerialized object</returns>
        public static WebServices.Serialization.Groups.GroupMediaGallerySerialized GetGroupMediaGallery(Hub hub)
        {
            return GetGroupMediaGallery(hub, new WebServices.Serialization.Groups.GroupMediaGallerySerialized());
        }

		/// <summary>
		/// Returns the information for the media galleries component
		/// </summary>
		/// <param name="hub">The hub to retrieve the information from</param>
		/// <returns>GroupMediaGallerySerialized object</returns>
        public static WebServices.Serialization.Groups.GroupMediaGallerySerialized GetGroupMediaGallery(Hub hub, WebServices.Serialization.Groups.GroupMediaGallerySerialized groupFile)
        {
            groupFile = (WebServices.Serialization.Groups.GroupMediaGallerySerialized)GetGroupMediaGalleryInfo(hub, groupFile);
            groupFile.GroupInfo = GroupsFactory.GetGroupInfo(hub, new WebServices.Serialization.Groups.GroupInfoSerialized());

            MediaGallery mg = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;

            groupFile.EnableModeration = hub.GetBool("MediaGallery-EnableModeration", true);
            groupFile.MembersCanUploadFiles = hub.GetBool("MediaGallery-MembersCanAddFiles", true);

            return groupFile;
        }


		/// <summary>
		/// Save configuration information for the MediaGallery for a particular group
		/// </summary>
		/// <param name="groupFile">A GroupMediaGallerySerialized object</param>
        public static void SetGroupMediaGallery(Hub hub, WebServices.Serialization.Groups.GroupMediaGallerySerialized groupFile)
        {
            HubMediaGalleryConfigurationSubForm.ConfigureHubMediaGallery(hub, groupFile.Enabled, CSContext.Current.SettingsID);
        }
    }
}
