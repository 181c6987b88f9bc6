/*
 * Builds the reseller usage list: two link columns, an icons column and an actions column, all
 * keyed by each row's roleid. OnInit sets the control's ID and title, then adds the columns in
 * display order, and the actions column sends its commands to ParentCommandHandler.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System.Web.UI.WebControls;

	using Minonex.Lib.UI;
	using Minonex.Lib.UI.DataGrid;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;

	using Minonex.WVH;
	using Minonex.CP.Lib;

	public class ResellerUsageList : Fliplist
	{
		#region Inherited Functions
		#region OnInit
		protected override void OnInit(System.EventArgs e)
		{
			this.ID = "resellerusage";
			this.Title = _("MSGID_639");

			HLinkColumn linkColumn = new HLinkColumn("displayname",
				_("MSGID_1035"));
			linkColumn.DataNavigateUrlField = "roleid";
			linkColumn.DataNavigateUrlFormatString = 
					"reseller_overview.aspx?roleid={0}";
			// The display name and account name columns both link to the same reseller overview
			// page for the row's roleid.
			this.AddColumn(linkColumn, true, true, false);

			HLinkColumn accountColumn = new HLinkColumn("name",
				_("MSGID_933"));
			accountColumn.DataNavigateUrlField = "roleid";
			accountColumn.DataNavigateUrlFormatString = 
					"reseller_overview.aspx?roleid={0}";
			this.AddColumn(accountColumn, true, true, false);		

			IconsColumn icColumn = new IconsColumn("serviceicons", _("MSGID_23"));
			AddColumn(icColumn);

			ActionsColumn acolumn = new ActionsColumn("roleid", _("MSGID_892"));
			acolumn.Actions += new ActionLink(ActionType.Details,"reseller_overview.aspx?roleid={0}&type=reseller");
			ActionLink aLink = new ActionLink("csv_overview", _("MSGID_12DCE855"), "csv_overview.aspx?roleid={0}&type=reseller");
			// "_top" opens the CSV page in the whole browser window instead of the current frame.
			aLink.TargetFrame = "_top";
			acolumn.Actions += aLink;
			acolumn.Command+=new CommandEventHandler(ParentCommandHandler);
			acolumn.ItemStyle.Width = new Unit(120,UnitType.Pixel);
			AddColumn(acolumn);
		}

		#endregion OnInit
		#endregion Inherited Functions
	}//class ResellerUsageList 
}//namespace Minonex.CP.ispadmin.usage
