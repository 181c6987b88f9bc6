/*
 * Form for a database tool record: a required name, a tool type picked from two fixed entries, a
 * required target and an optional help target. LoadData fetches one tool by ID through the current
 * provisioning connection and fills the fields by column position. GetData reads the fields back
 * into a DatabaseToolsData. The row ids set in OnInit are the same keys that both methods use.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

using Minonex.WVH;
using System.Collections;

namespace Minonex.CP.ispadmin.appliance
{
	public class AddDatabaseToolForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextBoxRow row;

			row = new TextBoxRow("toolname", _("MSGID_73B00ED"), FormTableFlags.REQUIRED);
			Rows.Add(row);
			
			DropDownListRow ddRow = new DropDownListRow("tooltype", "Tool type");
			ddRow.AddItem("Microsoft SQL Server 2005", "Microsoft SQL Server 2005");
			ddRow.AddItem("MySQL", "MySQL");
			Rows.Add(ddRow);
			

			row = new TextBoxRow("target", _("MSGID_2F1B3AF8"), FormTableFlags.REQUIRED);
			Rows.Add(row);

			row = new TextBoxRow("helptarget", _("MSGID_292DA3E5"));
			Rows.Add(row);


		}

		public void LoadData(string toolid)
		{
			IProvEngineConn pe = Minonex.CP.ConnectionManager.CurrentProvEngine();
			// look up the tool by its ID
			Minonex.Lib.DataBase.SearchObject searchObject = new Minonex.Lib.DataBase.SearchObject();	
			searchObject.AddComparison("ID",toolid);
			// Only the first result row is read, so an empty result makes Rows[0] throw. Columns 1
			// to 4 are taken by position as name, type, target and help target, and column 0 is
			// skipped.
			DataTable toolTable = pe.GetDBToolsList("",searchObject); 	

		    Hashtable table = new Hashtable();
		    // Values are trimmed, so surrounding spaces stored in the record do not reach the
		    // form.
		    table.Add("toolname", toolTable.Rows[0][1].ToString().Trim());
		    table.Add("tooltype",toolTable.Rows[0][2].ToString().Trim()); 
		    table.Add("target",toolTable.Rows[0][3].ToString().Trim());
		    table.Add("helptarget", toolTable.Rows[0][4].ToString().Trim());
		    SetFormProperties(table);
		}

		public DatabaseToolsData GetData()
		{
			DatabaseToolsData data = new DatabaseToolsData();
			
			IDictionary formProperties = GetFormProperties();
			data.ToolName = (string)formProperties["toolname"];
			data.ToolType = (string) formProperties["tooltype"];
			data.Target = (string)formProperties["target"];
			data.Helptarget = (string)formProperties["helptarget"];
			// Tools entered through this form are always stored with SystemGenerated set to 0.
			data.SystemGenerated=0;			 
			return data;
		}
	}
}
