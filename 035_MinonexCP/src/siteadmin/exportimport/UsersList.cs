/*
 * Defines a selectable user list for export. OnInit adds a filter on enabled state, a multi-select
 * column, status and organization-admin icon columns, and two link columns to the user overview
 * page. It also adds a service-icon column when services exist. SelectedSiteList returns the
 * values ticked in the multi-select column.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;


namespace Minonex.CP.siteadmin.exportimport
{
  internal class UsersList: Fliplist
	{
		/// <summary>
		/// The column is created in OnInit, so reading the selection first calls
		/// EnsureChildControls to make sure it exists.
		/// </summary>
		MultiSelectColumn selcol;

		private string []selectedValue;

#region Fliplist Overrides
		protected override void OnInit(EventArgs e) 
		{
			ID = "users";

			Title = this._("MSGID_92");
      Filters.Values = Filter.BooleanFilter("Enabled", this._("MSGID_992"), this._("MSGID_283"));

			// Selection values come from the "username" field, so SelectedSiteList yields
			// usernames rather than user IDs.
			selcol = new MultiSelectColumn("selectSites", "username",this._("MSGID_673"),false);
			AddColumn(selcol);
      			
      StatusColumn status = new StatusColumn("status", this._("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString());
      status.StatusOnToolTip = this._("MSGID_992");
      status.StatusOffToolTip = this._("MSGID_283");
			this.AddColumn(status);

      StatusColumn orgAdmin = new StatusColumn("orgadmin", this._("MSGID_1025"), Globals.LoginLevelData["IconPath"].ToString());
      orgAdmin.ImageStatusOn = Globals.AddImagePath("admin_user.gif");
			orgAdmin.ImageStatusOff = Globals.AddImagePath("blank.gif");
      orgAdmin.StatusOnToolTip = this._("MSGID_590");
      // With blank.gif and an empty tooltip, users who are not organization admins show no visible
      // marker.
      orgAdmin.StatusOffToolTip = "";
			this.AddColumn(orgAdmin);			

			HLinkColumn mainColumn0 = new HLinkColumn("FullName", this._("MSGID_1035"));	
			mainColumn0.DataNavigateUrlField = "userid";
			mainColumn0.DataNavigateUrlFormatString = "../users/overview.aspx?userid={0}";
			AddColumn(mainColumn0, true, true, false);

			HLinkColumn mainColumn = new HLinkColumn("username", this._("MSGID_179"));	
			mainColumn.DataNavigateUrlField = "userid";
			mainColumn.DataNavigateUrlFormatString = "../users/overview.aspx?userid={0}";
			AddColumn(mainColumn, true, true, false);


      if (Globals.HasServices)
			{
				IconsColumn iconsColumn = new IconsColumn("servicesicons", this._("MSGID_23"));
				AddColumn(iconsColumn, false, false, false);
			}
		}
#endregion

		public string[] SelectedSiteList
		{
			get 
			{
				EnsureChildControls();
				return selcol.SelectedValue; 
			}
			set { selectedValue = value; }
		}
	}
}
