using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Represents a content fragment that renders out an archive list
	/// </summary>
	[Serializable]
	public class ArchiveDataItemListContentFragment : ConfigurableContentFragmentBase
	{
		/// <summary>
		/// Returns an object representing the types of applications this fragment can validly 
		/// be added to.
		/// </summary>
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Weblog };
		}

		/// <summary>
		/// Called when a content fragment calls AddControlsTo. Useful for configurable content fragment
		/// to add controls to the control that they are given to them.
		/// </summary>
		/// <param name="control">Control.</param>
		public override void AddContentControls(Control control)
		{
			// Nothing is added without a current blog, so the fragment renders empty.
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(control);

			if (blog == null)
				return;

			ArchiveDataItemList item = new ArchiveDataItemList();
			// The defaults here must match those declared in GetPropertyGroups.
			item.ContainerId = GetStringValue("containerId","ArchiveSideBar");
			item.ListCssClass = GetStringValue("listCss","");
			control.Controls.Add(item);
		}

		/// <summary>
		/// Returns the Property Groups for configurable content fragment
		/// </summary>
		public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetPropertyGroups()
		{
			Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = new Valbeto.DynamicConfiguration.Components.PropertyGroup[2] { new Valbeto.DynamicConfiguration.Components.PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1), new Valbeto.DynamicConfiguration.Components.PropertyGroup("group2", ResourceManager.GetString("Style"), 2) };
			groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("fragmentTitle", ResourceManager.GetString("CF_Title"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 0, ResourceManager.GetString("CF_ArchiveList")));

			// containerId and listCss keys must match the names read in AddContentControls.
			Valbeto.DynamicConfiguration.Components.Property containerIdProp = new Valbeto.DynamicConfiguration.Components.Property("containerId", ResourceManager.GetString("CF_ContainerId"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, "ArchiveSideBar");
			containerIdProp.DescriptionText = ResourceManager.GetString("CF_ContainerId_Description");
			groups[1].Properties.Add(containerIdProp);
 
			Valbeto.DynamicConfiguration.Components.Property listCssProp = new Valbeto.DynamicConfiguration.Components.Property("listCss", ResourceManager.GetString("CF_ListCSS"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 2, "");
			listCssProp.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			groups[1].Properties.Add(listCssProp);

			return groups;
		}

		/// <summary>
		/// Returns the default name of the fragment
		/// </summary>
		public override string FragmentName
		{
			get { return GetStringValue("fragmentTitle",ResourceManager.GetString("CF_ArchiveList")); }
		}

		/// <summary>
		/// Returns the default description of the fragment
		/// </summary>
		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_ArchiveListDesc"); }
		}
	}
}
