/*
 * Tag breadcrumb for hubs. Inside a hub, the leading crumbs and tag URLs point to that hub's
 * pages. Outside one, the base leading crumbs are used and both tag URL methods return an empty
 * string.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class TagBreadCrumb : CommunityServer.Controls.TagBreadCrumb
	{
		protected override void AddPreTagCrumbs(List<CSLink> crumbs)
		{
			Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
			if (hub != null)
			{
				CSContext context = HubControlUtility.Instance().GetCurrentCSContext(this.Page);
				if (this.ShowHome)
				{
					// ShowHome is cleared once the hub home crumb is added, so any later check of
					// it sees false.
					this.ShowHome = false;
					crumbs.Add(new CSLink(ResourceManager.GetString("home"), HubUrls.Instance().HomePage(hub.ApplicationKey)));
				}

				// The tag root crumb appears when ShowAllTags is set or the context has at least
				// one tag selected.
				if (this.ShowAllTags || (context.Tags != null && context.Tags.Length > 0))
					crumbs.Add(new CSLink(ResourceManager.GetString("TagBreadCrumb_Root"), this.GetTagUrl()));
			}
			else
			{
				base.AddPreTagCrumbs(crumbs);
			}
		}

		protected override string GetTagUrl()
		{
			Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
			if (hub != null)
				return HubUrls.Instance().TagsHome(hub.ApplicationKey);

			return string.Empty;
		}

		protected override string GetTagUrl(string[] tagsPath)
		{
			Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
			if (hub != null)
				return HubUrls.Instance().TagsBrowser(hub.ApplicationKey, tagsPath);

			return string.Empty;
		}
	}
}
