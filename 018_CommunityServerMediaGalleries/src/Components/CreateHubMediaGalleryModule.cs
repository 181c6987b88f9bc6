/*
 * Hooks section updates so that creating a hub under the Gallery application type also creates a
 * media gallery for it. Before the hub is saved, the pre-update handler fills two media gallery
 * extended attributes that are still empty. After the save, the post-update handler creates an
 * active, searchable, unmoderated media gallery with the hub's group, name and settings, linked
 * back through the hub's section ID.
 */
using System;
using System.Data.Common;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Controls;
using CommunityServer.MediaGalleries.Components;
using System.Xml;

namespace CommunityServer.MediaGalleries.Components
{
	public class CreateHubMediaGalleryModule : ICSModule
	{
		#region ICSModule

		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PostSectionUpdate += new CSSectionEventHandler(csa_PostSectionUpdate);
			csa.PreSectionUpdate += new CSSectionEventHandler(csa_PreSectionUpdate);

		}

		#endregion

		void csa_PreSectionUpdate(Section section, CSEventArgs e)
		{
			// Only creation of a Hub reported as ApplicationType.Gallery passes; updates, other
			// states and other section types return untouched.
			if(e.ApplicationType != ApplicationType.Gallery || e.State != ObjectState.Create || !(section is Hub)) return;

			Hub hub = section as Hub;
			//Set some extended attribute defaults for hubs
			if(string.IsNullOrEmpty(hub.GetExtendedAttribute("MediaGallery-MembersCanAddFiles")))
				hub.SetExtendedAttribute("MediaGallery-MembersCanAddFiles", true.ToString());
			if(string.IsNullOrEmpty(hub.GetExtendedAttribute("MediaGallery-EnableModeration")))
				hub.SetExtendedAttribute("MediaGallery-EnableModeration", false.ToString());
		}


		void csa_PostSectionUpdate(Section section, CSEventArgs e)
		{
			if (e.ApplicationType != ApplicationType.Gallery || e.State != ObjectState.Create || !(section is Hub)) return;

			Hub hub = section as Hub;

			// Every created gallery gets a fresh GUID string as its application key.
			MediaGalleries.Create(new MediaGallery
			{
				ApplicationKey = Guid.NewGuid().ToString(),
				GroupID = hub.GroupID,
				Name = hub.Name,
				IsActive = true,
				SettingsID = hub.SettingsID,
				ApplicationType = ApplicationType.MediaGallery,
				IsSearchable = true,
				HubSectionID = hub.SectionID,
				IsModerated = false
			});
		}
	}
}
