/*
 * A form for a database tool's name, type, URL and help URL, filled from the provisioning engine's
 * tool list for one tool ID.
 */
namespace Minonex.CP.ispadmin.appliance {
	using System;
	using System.Collections;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.FormTable.FormButton;
	using Minonex.Lib.UI.FormTable.HelpButton;
	using Minonex.Lib.Wizard;
	using Minonex.WVH;
	using Minonex.WVH.Util;
	using Minonex.CP.Lib;

	public class ViewDatabaseToolForm : FormTable {
		
		protected override void OnInit(EventArgs e){

			TextBoxRow fToolname = new TextBoxRow("toolname",_("MSGID_73B00ED" )); //Tool name
			Rows.Add(fToolname);

			// The tool type label is not translated, and only two types are offered, each using
			// its display text as its value.
			DropDownListRow fToolType = new DropDownListRow("tooltype","Tool type"); 
			fToolType.AddItem("Microsoft SQL Server 2005","Microsoft SQL Server 2005");
			fToolType.AddItem("MySQL","MySQL");
			Rows.Add(fToolType);

			TextBoxRow fUrl = new TextBoxRow("target",_("MSGID_2F1B3AF8" )); //URL
			Rows.Add(fUrl);

			TextBoxRow fHelpUrl = new TextBoxRow("helptarget",_("MSGID_292DA3E5" )); //help URL
			Rows.Add(fHelpUrl);
		}
		
		public void LoadData(string toolid){
			IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
				SearchObject so = new SearchObject();
				so.AddComparison("ID",toolid);
				// Only the first row of the result is used, and columns 1 to 4 are read by
				// position, so column 0 is skipped. An empty result makes Rows[0] throw.
				DataTable toolsTable = provEngineConn.GetDBToolsList("",so);
			
			Hashtable data = new Hashtable();
			data.Add("toolname",toolsTable.Rows[0][1].ToString().Trim());
			data.Add("tooltype",toolsTable.Rows[0][2].ToString().Trim());
			data.Add("target",toolsTable.Rows[0][3].ToString().Trim());
			data.Add("helptarget",toolsTable.Rows[0][4].ToString().Trim());

			SetFormProperties(data);
		}
	}
}
