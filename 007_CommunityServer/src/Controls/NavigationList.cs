/*
 * Renders a list of navigation links as hyperlinks. The links come from theme configuration or the
 * default navigation, and the control can descend into the selected branch. The DataSource getter
 * builds the link list on first read. A named Property picks the link set from the site theme or,
 * when Theme is given, from that theme, with theme preview honored. Level then walks down through
 * selected links. Context-menu options are kept in a DynamicNavigationConfiguration object exposed
 * through DataItems.
 */
#region
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;
#endregion
namespace CommunityServer.Controls
{
	public class NavigationList : PreTemplatedListBase, IDataItemsContainer
	{
		private DynamicNavigationConfiguration _configuration;
		protected override void OnLoad(EventArgs e)
		{
			// Reading DataSource builds the link list, so this check also starts that build; a
			// null result skips binding.
			if(DataSource != null)
				DataBind();

			base.OnLoad(e);
		}
		//Context menu properties accepted by the NavigationList
		public bool RenderChildrenInContextMenu { 
			get { return this.DynamicNavigationConfiguration.RenderChildrenInContextMenu; }
			set { this.DynamicNavigationConfiguration.RenderChildrenInContextMenu = value; } 
		}

		public string ContextMenuGroupCssClass { 
			get { return this.DynamicNavigationConfiguration.ContextMenuGroupCssClass; }
			// Null values are stored as empty strings.
			set { this.DynamicNavigationConfiguration.ContextMenuGroupCssClass = value ?? ""; } 
		}

		public string ContextMenuItemCssClass { 
			get { return this.DynamicNavigationConfiguration.ContextMenuItemCssClass; }
			set { this.DynamicNavigationConfiguration.ContextMenuItemCssClass = value ?? ""; }
		}

		public string ContextMenuItemSelectedCssClass { 
			get { return this.DynamicNavigationConfiguration.ContextMenuItemSelectedCssClass; }
			set { this.DynamicNavigationConfiguration.ContextMenuItemSelectedCssClass = value ?? ""; }
		}
		
		/// <summary>
		/// Created on first use; it lives in a field rather than ViewState, so its values are not
		/// carried across postbacks.
		/// </summary>
		private DynamicNavigationConfiguration DynamicNavigationConfiguration 
		{
			get
			{
				if(_configuration == null)
					_configuration = new DynamicNavigationConfiguration();
				
				return _configuration;
			}
		}

		public string Property
		{
			get { return ViewState["Property"] as string ?? string.Empty; }
			set { ViewState["Property"] = value; }
		}

		public string Theme
		{
			get { return ViewState["Theme"] as string ?? string.Empty; }
			set { ViewState["Theme"] = value; }
		}

		public int Level
		{
			get { return (int)(ViewState["Level"] ?? 0); }
			set
			{
				// Negative levels are stored as 0, which means no descent.
				ViewState["Level"] = value < 0 ? 0 : value;
			}
		}

		public override object DataSource
		{
			get
			{
				if(_csLinks == null)
				{
					// With Property set, links come from theme configuration; otherwise the
					// default navigation links are used.
					if(!string.IsNullOrEmpty(Property))
					{
						CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
						ThemeConfigurationData themeConfigurationData = csContext.SiteThemeData;

						if(!string.IsNullOrEmpty(Theme))
						{
							// While a theme preview cookie is active, the named theme is loaded
							// with the preview id.
							themeConfigurationData = csContext.ThemePreviewCookie.IsPreviewing() 
							                         	? ThemeConfigurationDatas.GetThemeConfigurationData(Theme, csContext.ThemePreviewCookie.PreviewID, true)
							                         	: ThemeConfigurationDatas.GetThemeConfigurationData(Theme, true);
						}

						_csLinks = Navigation.GetNavigationLinks(themeConfigurationData, Property);
					}
					else
						_csLinks = Navigation.GetNavigationLinks();

					// Example with Level 2: the selected top-level link is found and its children
					// are taken, then the selected child is found and its children are returned.
					// If any level has no selected link, or a level's list is null, the result is
					// an empty list.
					if(Level > 0)
					{
						int currentLevel = 0;
						List<CSLink> levelLinks = _csLinks;

						while(currentLevel < Level && levelLinks != null)
						{
							currentLevel++;
							bool foundLink = false;

							foreach(CSLink link in levelLinks)
							{
								if(link.IsSelected)
								{
									levelLinks = link.ChildLinks;
									foundLink = true;
									break;
								}
							}

							if(!foundLink)
								levelLinks = null;
						}

						if(levelLinks == null)
							_csLinks = new List<CSLink>();
						else
							_csLinks = levelLinks;
					}
				}

				return _csLinks;
			}
			set
			{
				// Only a List<CSLink> is accepted; null also fails the type test and throws.
				if(value is List<CSLink>)
					_csLinks = value as List<CSLink>;
				else
					throw new InvalidCastException("DataSource must be a valid List<CSLink> object");
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not CSLink leave the list item empty.
			CSLink csLink = dataItemContainer.DataItem as CSLink;
			if(csLink != null)
			{
				HyperLink link = new HyperLink();
				link.NavigateUrl = csLink.NavigateUrl;
				link.Text = csLink.Text;

				// Target is set only when the link defines one.
				if(!Globals.IsNullorEmpty(csLink.Target))
					link.Target = csLink.Target;

				listItem.Controls.Add(link);
			}
		}	

		#region Data Items Implementation
		public object[] DataItems
		{
			// Exposes the context-menu configuration as the single data item.
			get { return new object[] {DynamicNavigationConfiguration}; }
		}
		#endregion

		#region CSLIst Implementation
		private List<CSLink> _csLinks;
		#endregion
	}



	/// <summary>
	/// Holds context-menu options. By default the CSS classes are empty and children are rendered
	/// in the context menu.
	/// </summary>
	public class DynamicNavigationConfiguration
	{
		public string ContextMenuGroupCssClass = string.Empty;
		public string ContextMenuItemCssClass = string.Empty;
		public string ContextMenuItemSelectedCssClass = string.Empty;
		public bool RenderChildrenInContextMenu = true;
	}
}
