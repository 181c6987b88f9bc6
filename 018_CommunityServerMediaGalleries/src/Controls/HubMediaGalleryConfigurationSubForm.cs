using System;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// The media gallery settings of a group (hub): only the step that applies them is here (the web
	/// services call it), as HubForumConfigurationSubForm.ConfigureHubForum does for the group's forum.
	/// </summary>
	public class HubMediaGalleryConfigurationSubForm
	{
		/// <summary>
		/// Enabling creates the group's gallery (as CreateHubMediaGalleryModule does for a new group)
		/// or makes it active again; disabling only deactivates it. Moderation follows the group's
		/// "MediaGallery-EnableModeration" setting. The gallery is stored only when something differs.
		/// </summary>
		public static void ConfigureHubMediaGallery(Hub hub, bool enableMediaGallery, int settingsID)
		{
			MediaGallery gallery = hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
			bool moderated = hub.GetBool("MediaGallery-EnableModeration", false);

			if (enableMediaGallery && gallery == null)
			{
				MediaGalleries.Components.MediaGalleries.Create(new MediaGallery
				{
					ApplicationKey = Guid.NewGuid().ToString(),
					GroupID = hub.GroupID,
					Name = hub.Name,
					IsActive = true,
					SettingsID = settingsID,
					ApplicationType = ApplicationType.MediaGallery,
					IsSearchable = true,
					HubSectionID = hub.SectionID,
					IsModerated = moderated
				});
			}
			else if (gallery != null && (gallery.IsActive != enableMediaGallery || gallery.GroupID != hub.GroupID || (enableMediaGallery && gallery.IsModerated != moderated)))
			{
				gallery.IsActive = enableMediaGallery;
				gallery.GroupID = hub.GroupID;
				if (enableMediaGallery)
					gallery.IsModerated = moderated;
				MediaGalleries.Components.MediaGalleries.Update(gallery);
			}
		}
	}
}
