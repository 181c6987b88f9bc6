/*
 * Offers the wiki page hierarchy as a configurable content fragment for wiki and hub wiki
 * applications. AddContentControls adds a WikiPageHierarchy only when three conditions hold: a
 * current wiki exists, the wiki is outside a hub or the request runs in the plain wiki
 * application, and its hierarchy has at least one page. The control is styled from the fragment's
 * stored settings. GetPropertyGroups defines those settings, and its property keys must match the
 * names read in AddContentControls.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.Wikis.Controls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Wikis.Controls
{
	public class WikiPageHierarchyContentFragment : ConfigurableContentFragmentBase
	{
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Wiki, ApplicationType.HubWikiApplication };
		}

		public override void AddContentControls(Control control)
		{
			Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(control);

			if (wiki != null)
			{
				// Hub wikis shown in the hub application get no hierarchy from this fragment.
				if (wiki.Hub == null || CSContext.Current.ApplicationType == ApplicationType.Wiki)
				{
					if (CommunityServer.Wikis.Components.Wikis.GetPageHierarchy(wiki).Items.Count > 0)
					{
						WikiPageHierarchy wikiPageHierarchy = new WikiPageHierarchy();
						wikiPageHierarchy.ListCssClass = GetStringValue("listCssClass", "CommonHierarchicalList");
						wikiPageHierarchy.SelectedItemCssClass = GetStringValue("selectedItemCssClass", "Selected");
						// Image URLs are assigned only when configured; otherwise the control
						// keeps its embedded default images.
						Uri uri = GetUrlValue("expandedImageUrl", null);
						if (uri != null)
							wikiPageHierarchy.ExpandedImageUrl = uri.ToString();
						uri = GetUrlValue("collapsedImageUrl", null);
						if (uri != null)
							wikiPageHierarchy.CollapsedImageUrl = uri.ToString();

						control.Controls.Add(wikiPageHierarchy);
					}
				}
			}
		}

		public override string FragmentName
		{
			// A configured title takes priority over the localized default.
			get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_PageHierarchy_Title")); }
		}


		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_PageHierarchy_Description"); }
		}


        public override PropertyGroup[] GetPropertyGroups()
        {
            PropertyGroup[] groups = new PropertyGroup[]{
				new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1),
				new PropertyGroup("customLinkArea", ResourceManager.GetString("Style"), 2)
			};

            // Each DescriptionText is set by index right after its Add, so the indices 0 to 3 in
            // the second group depend on this order of adds.
            groups[0].Properties.Add(
                new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_PageHierarchy_Title"))
                );

            groups[1].Properties.Add(
                new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 0, "CommonHierarchicalList")
                );
            groups[1].Properties[0].DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");

            groups[1].Properties.Add(
                new Property("selectedItemCssClass", ResourceManager.GetString("CF_SelectedItemCssClass"), PropertyType.String, 0, "Selected")
                );
            groups[1].Properties[1].DescriptionText = ResourceManager.GetString("CF_SelectedItemCssClass_Description");

            groups[1].Properties.Add(
                new Property("expandedImageUrl", ResourceManager.GetString("CF_Hierarchy_ExpandedUrl"), PropertyType.Url, 0, "")
                );
            groups[1].Properties[2].DescriptionText = ResourceManager.GetString("CF_Hierarchy_ExpandedUrl_Description");

            groups[1].Properties.Add(
                new Property("collapsedImageUrl", ResourceManager.GetString("CF_Hierarchy_CollapsedUrl"), PropertyType.Url, 0, "")
                );
            groups[1].Properties[3].DescriptionText = ResourceManager.GetString("CF_Hierarchy_CollapsedUrl_Description");

            return groups;
        }
	}
}
