/*
 * Media gallery version of the tag breadcrumb, which picks link targets from the current context:
 * a gallery inside a hub, a standalone gallery, a group, or the site-wide gallery pages.
 * AddPreTagCrumbs puts a home link and the tag root link in front of the tag crumbs. Both
 * GetTagUrl overloads choose their target by the same checks in the same order.
 */
using System.Web.UI;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class TagBreadCrumb : CommunityServer.Controls.TagBreadCrumb
	{

		protected override void AddPreTagCrumbs(List<CommunityServer.Components.CSLink> crumbs)
		{
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			if (this.ShowHome)
			{
				MediaGallery MediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
				// The home link goes to the gallery, or to its hub's gallery page when it belongs
				// to a hub. With no current gallery it goes to the group page, or else to the
				// gallery home.
				if (MediaGallery != null && MediaGallery.Hub == null)	
					crumbs.Add(new CSLink(ResourceManager.GetString("home"), MediaGalleryUrls.Instance().ViewMediaGallery(MediaGallery.ApplicationKey)));
				else if (MediaGallery != null && MediaGallery.Hub != null)
					crumbs.Add(new CSLink(ResourceManager.GetString("home"), MediaGalleryUrls.Instance().HubMediaGallery(MediaGallery.Hub.ApplicationKey)));
				else
				{
					Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);

					if  (group != null)
						crumbs.Add(new CSLink(ResourceManager.GetString("home"), MediaGalleryUrls.Instance().ViewMediaGalleryGroup(group.GroupID)));
					else
						crumbs.Add(new CSLink(ResourceManager.GetString("home"), MediaGalleryUrls.Instance().Home));
				}
			}

			// The tag root crumb appears when ShowAllTags is set or the request carries at least
			// one tag.
			if (this.ShowAllTags || (csContext.Tags != null && csContext.Tags.Length > 0))
			{
				crumbs.Add(new CSLink(ResourceManager.GetString("TagBreadCrumb_Root"), GetTagUrl()));
			}
		}

		protected override string GetTagUrl()
		{
			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			if (mediaGallery != null)
			{
				// Galleries inside a hub use the hub's tag pages rather than the gallery's own.
				if (mediaGallery.Hub != null)
					return Hubs.Components.HubUrls.Instance().TagsHome(mediaGallery.Hub.ApplicationKey);
				else
					return MediaGalleryUrls.Instance().TagsHome(mediaGallery.ApplicationKey);
			}
			else
			{
				Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
				if (group != null)
				{
					return MediaGalleryUrls.Instance().TagsHome(group.GroupID);
				}
				else
				{
					return MediaGalleryUrls.Instance().TagsHome();
				}
			}
		}


		protected override string GetTagUrl(string[] tagsPath)
		{
			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			if (mediaGallery != null)
			{
				// tagsPath is passed unchanged to whichever URL builder matches the context.
				if (mediaGallery.Hub != null)
					return Hubs.Components.HubUrls.Instance().TagsBrowser(mediaGallery.Hub.ApplicationKey, tagsPath);
				else
					return MediaGalleryUrls.Instance().TagsBrowser(mediaGallery.ApplicationKey, tagsPath);
			}
			else
			{
				Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
				if (group != null)
				{
					return MediaGalleryUrls.Instance().TagsBrowser(group.GroupID, tagsPath);
				}
				else
				{
					return MediaGalleryUrls.Instance().TagsBrowser(tagsPath);
				}
			}
		}
	}
}
