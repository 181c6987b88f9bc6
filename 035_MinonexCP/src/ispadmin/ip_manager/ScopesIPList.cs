/*
 * Flip list of the IP addresses in a scope, with a multi-select column, status filters and sorting
 * by address. OnInit sets up the filters, the columns and the default sort. SelectedResourceIDs
 * returns the selected values of the select column, so it can be read only after OnInit has
 * created that column.
 */
namespace Minonex.CP.ispadmin.ip_manager
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.Configuration;
	using System.Resources;
	using Minonex.Lib;
	using Minonex.CP;
	using Minonex.WVH;
	using Connection = Minonex.CP.ConnectionManager;

	internal class ScopesIPList : Fliplist
	{		
		public string[] SelectedResourceIDs {
			get {
				return delCol.SelectedValue;
			}
		}
	
		protected MultiSelectColumn delCol;

		protected override void OnInit(System.EventArgs e)
		{
			// The first filter has no comparison, and each of the other filters matches one status
			// code.
			Filters.Values = new Filter[4] {
				new Filter(_("MSGID_276")),
				new Filter(_("MSGID_227"),new Comparison("status","U")),
				new Filter(_("MSGID_404"),new Comparison("status","A")),
				new Filter(_("MSGID_756"),new Comparison("status","R"))};
			
			this.ID = "scopesiplist";

			//headers
			delCol = new MultiSelectColumn("selectScope", "ipaddress", "Select", false);
			AddColumn(delCol);
			AddColumn("ipaddress", _("MSGID_669"), true, true, false);
			AddColumn("status", _("MSGID_699"), true, false, false);
			AddColumn("description", _("MSGID_319"), true, true, false); 
			SortField = "ipaddress";
		}
	}
}
