/*
 * Adds a NavigationList to the fragment's container and exposes its settings for configuration.
 * AddContentControls reads the configured values by key, and GetPropertyGroups declares properties
 * under the same keys with the same defaults, so an unconfigured fragment renders the way the
 * editor shows it.
 */
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace CommunityServer.Controls
{
    public class NavigationListContentFragment : ConfigurableContentFragmentBase
    {
        public override void AddContentControls(Control control)
        {
            NavigationList list = new NavigationList();
            // Unset values fall back to the "NavSideBar" container and no CSS class, matching the
            // defaults declared in GetPropertyGroups.
            list.ContainerId = GetStringValue("containerId", "NavSideBar");
            list.CssClass = GetStringValue("cssClass", "");
            
            control.Controls.Add(list);
        }

        #region DynamicConfiguration

		public override PropertyGroup[] GetPropertyGroups()
		{
			// There are two groups: the title under Options, and the container ID and CSS class
			// under Style. Their keys must match the ones read in AddContentControls and
			// FragmentName.
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1), new PropertyGroup("group2", ResourceManager.GetString("Style"), 2) };

			//Options Group
			groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_Navigation")));

			//Style Group
			Property containerId = new Property("containerId", ResourceManager.GetString("CF_ContainerId"), PropertyType.String, 1, "NavSideBar");
			containerId.DescriptionText = ResourceManager.GetString("CF_ContainerId_Description");
			groups[1].Properties.Add(containerId);
			Property cssClass = new Property("cssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 2, "");
			cssClass.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			groups[1].Properties.Add(cssClass);


			return groups;
		}

		public override string FragmentName 
		{
			// A configured title overrides the localized default name.
			get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_Navigation"));}
		}

		public override string FragmentDescription 
		{
			get { return ResourceManager.GetString("CF_NavigationDesc"); } 
		}
		#endregion

    }
}
