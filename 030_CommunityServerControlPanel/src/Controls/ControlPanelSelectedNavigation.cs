/*
 * Records which control panel tabs and navigation item are selected for the current request.
 * Values first come from properties set on the control, and OnInit replaces them with any matching
 * query string parameters. Each non-empty result is then stored in HttpContext.Items under a fixed
 * key, so other code in the same request can read it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// Sets the current selected tabs
	/// </summary>
	public class ControlPanelSelectedNavigation : Control
	{
		/// <summary>
		/// Query string parameter names read in OnInit; the first, second and third tab levels and
		/// the nav item each have their own key.
		/// </summary>
		protected string SelectedTabQueryStringKey = "SelectedTab";
		protected string SelectedTabQueryStringKey2 = "SelectedTab2";
		protected string SelectedTabQueryStringKey3 = "SelectedTab3";
		protected string SelectedNavItemQueryStringKey = "SelectedNavItem";
		

		private string _selectedTab;
		private string _selectedTab2;
		private string _selectedTab3;
		private string _selectedNavItem;

		/// <summary>
		/// Runs during Init, after declarative attributes have been applied, so a query string
		/// value wins over markup. A parameter that is present but empty, as in ?SelectedTab=,
		/// still replaces the markup value with an empty string, and that tab is then not published
		/// below.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			///if the query string contains the tab keys that already
			///set them as the defaults
			if (Page.Request.QueryString[this.SelectedTabQueryStringKey] != null)
			{
				this.SelectedTab = Page.Request.QueryString[this.SelectedTabQueryStringKey];				
			}
			if (Page.Request.QueryString[this.SelectedTabQueryStringKey2] != null)
			{
				this.SelectedTab2 = Page.Request.QueryString[this.SelectedTabQueryStringKey2];				
			}
			if (Page.Request.QueryString[this.SelectedTabQueryStringKey3] != null)
			{
				this.SelectedTab3 = Page.Request.QueryString[this.SelectedTabQueryStringKey3];				
			}
			if (Page.Request.QueryString[this.SelectedNavItemQueryStringKey] != null)
			{
				this.SelectedNavItem = Page.Request.QueryString[this.SelectedNavItemQueryStringKey];				
			}
			
			// Only non-empty values reach Context.Items; the first tab is stored as
			// ControlPanelSelectedTab1 although its property has no suffix.
			if(!Globals.IsNullorEmpty(this.SelectedTab))
			{
				this.Context.Items["ControlPanelSelectedTab1"] = this.SelectedTab;
			}

			if(!Globals.IsNullorEmpty(this.SelectedTab2))
			{
				this.Context.Items["ControlPanelSelectedTab2"] = this.SelectedTab2;
			}

			if(!Globals.IsNullorEmpty(this.SelectedTab3))
			{
				this.Context.Items["ControlPanelSelectedTab3"] = this.SelectedTab3;
			}

			if(!Globals.IsNullorEmpty(this.SelectedNavItem))
			{
				this.Context.Items["ControlPanelSelectedNavItem"] = this.SelectedNavItem;
			}
				
			
			base.OnInit (e);
		}

		public string SelectedTab
		{
			get
			{
				return this._selectedTab;
			}
			set
			{
				this._selectedTab = value;
			}
		}

		public string SelectedTab2
		{
			get
			{
				return this._selectedTab2;
			}
			set
			{
				this._selectedTab2 = value;
			}
		}

		public string SelectedTab3
		{
			get
			{
				return this._selectedTab3;
			}
			set
			{
				this._selectedTab3 = value;
			}
		}
		

		public string SelectedNavItem
		{
			get
			{
				return this._selectedNavItem;
			}
			set
			{
				this._selectedNavItem = value;
			}
		}
	}
}
