/*
 * Builds a breadcrumb trail for the current hub group. The trail is an optional all-groups link,
 * then each ancestor group from the top down, then the current group. It is built on the first
 * read of DataSource and stored in the base, so later reads reuse it.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class GroupBreadCrumb : PreTemplatedBreadCrumb
	{
		[System.ComponentModel.DefaultValue(true)]
		public virtual bool ShowGroupHome
		{
			get
			{
				object showPostCategories = ViewState["ShowGroupHome"];
				// Unset means true, matching the DefaultValue attribute.
				return (showPostCategories == null || (bool)showPostCategories);
			}
			set { ViewState["ShowGroupHome"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (base.DataSource == null)
				{
					List<CSLink> links = new List<CSLink>();
					AddPreGroupCrumbs(links);
					AddGroupCrumbs(links);
					base.DataSource = links;
				}
				return base.DataSource;
			}
			set { base.DataSource = value; }
		}


		protected virtual void AddPreGroupCrumbs(List<CSLink> links)
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			HubsContext hc = (HubsContext)context.ApplicationContexts[HubsContext.ApplicationType];
			// With no current group there are no crumbs at all, not even the all-groups link.
			if (hc.CurrentGroup == null)
				return;
			if (this.ShowGroupHome)
			{
				links.Add(new CSLink(ResourceManager.GetString("AllGroups"), HubUrls.Instance().Home));
			}
		}

		protected virtual void AddGroupCrumbs(List<CSLink> links)
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			HubsContext hc = (HubsContext)context.ApplicationContexts[HubsContext.ApplicationType];
			Group current = hc.CurrentGroup;
			if (current != null)
			{
				List<CSLink> addLinks = new List<CSLink>();
				Group nextGroup = current;
				// Walks up parent IDs until one is zero or less, collecting ancestors nearest
				// first.
				while (nextGroup.ParentGroupID > 0)
				{
					nextGroup = HubGroups.GetHubGroup(nextGroup.ParentGroupID, true, false);
					if (nextGroup != null)
						addLinks.Add(new CSLink(nextGroup.Name, HubUrls.Instance().GroupHome(nextGroup.GroupID)));
				}

				// For a current group C whose parent B has top-level parent A, addLinks holds B
				// then A, and the reversed copy yields A, B, then C.
				if (addLinks != null && addLinks.Count > 0)
				{
					//We need to reverse the links so we can output the proper order
					for (int i = addLinks.Count - 1; i >= 0; i--)
					{
						links.Add(addLinks[i]);
					}
				}

				links.Add(new CSLink(current.Name, HubUrls.Instance().GroupHome(current.GroupID)));
			}
		}
	}
}
