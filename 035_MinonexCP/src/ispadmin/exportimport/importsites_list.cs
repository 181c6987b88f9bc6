/*
 * Lists exported site archives from the provisioning engine in a multi-select fliplist and, on
 * Import, starts an asynchronous import of the chosen sites. ImportButton_Command reads the
 * selected ids and makes sure the Settings config has BackupType and UserOption, seeding
 * ConfigAndData and AdminOnly when either is missing. It then looks each id up in the list's data
 * view for its folder and name, hands the options to AsyncImportSites and redirects to the status
 * page. ExportListData builds the table the list shows, and ExportFlipList binds its selection
 * column to that table's id column.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.exportimport
{
	public class importsites_list : ISPAdminPage
	{
		private ExportFlipList exports;

		public override void RenderForm()
		{
			Html h = new Html();
			
			exports = new ExportFlipList();
			if(Globals.IsAppliance)
				HelpId="importing_a_site";
			else
				HelpId="list_organizations";
			
			exports.DataSource = new ExportListData();
			h += exports;

			h += HtmlUtil.Br();
			
			Panel btnpnl = new Panel();
			btnpnl.HorizontalAlign = HorizontalAlign.Right;
			Button ImportButton = new Button();
			ImportButton.Text = _("MSGID_12531262");
			ImportButton.CssClass = "button";
			ImportButton.Command += new CommandEventHandler(ImportButton_Command);
			btnpnl.Controls.Add(ImportButton);
			h += btnpnl;

			SetHtml(h);	
		}

		protected void ImportButton_Command(object sender, CommandEventArgs e)
		{
			try {
				string[] siteNames = exports.SelectedSiteList;
				// An empty selection does nothing and shows no message.
				if( siteNames.Length > 0) {
					Hashtable settings = new Hashtable();
					try {
						// If reading the config throws, the catch seeds both defaults into the
						// empty table and tries to store them, ignoring a failed write.
						settings = (Hashtable) ConnectionManager.CurrentProvEngine().GetOUConfig("Settings", "None");		
					}
					catch{
						if(!settings.Contains("BackupType"))
							settings.Add("BackupType", "ConfigAndData");
						if(!settings.Contains("UserOption"))
							settings.Add("UserOption", "AdminOnly");
						try {
							ConnectionManager.CurrentProvEngine().SetOUConfig("Settings", "None", (Minonex.Lib.WVH.EDictionary)settings);
						}
						catch{
						}
					}
					// Also fills keys missing from a config that was read without error; for
					// example, a stored {BackupType: ConfigOnly} gains UserOption AdminOnly and is
					// written back.
					if(!(settings.Count > 0 && settings.Contains("BackupType") && settings.Contains("UserOption"))) {
						if(!settings.Contains("BackupType"))
							settings.Add("BackupType", "ConfigAndData");
						if(!settings.Contains("UserOption"))
							settings.Add("UserOption", "AdminOnly");
						try {
							ConnectionManager.CurrentProvEngine().SetOUConfig("Settings", "None", (Minonex.Lib.WVH.EDictionary)settings);
						}
						catch{
						}				
					}
					ExportImportOptionsSite[] exportOptions = new ExportImportOptionsSite[siteNames.Length];
					// One options array is shared by every site entry.
					SiteServiceOptions[] svcoptions = new SiteServiceOptions[1];
					svcoptions[0] = new SiteServiceOptions();
					// Only the exact value ConfigOnly sets config-only; any other value,
					// ConfigAndData included, leaves it false.
					if(settings["BackupType"].ToString() == "ConfigOnly") 
						svcoptions[0].ConfigOnly = true;
					else
						svcoptions[0].ConfigOnly = false;	
					
					for(int i=0; i<siteNames.Length;i++){
						exportOptions[i] = new ExportImportOptionsSite();

						exportOptions[i].WithAllServices = true;
						// Only AllUsers brings every user; AdminOnly or any other value does not.
						if(settings["UserOption"].ToString() == "AllUsers") 
							exportOptions[i].WithAllUsers = true;
						else
							exportOptions[i].WithAllUsers = false;
						// DataView.Find searches the sort column, so sorting by id lets the
						// selected ids be found; an id that is not found gives -1, and the indexer
						// then throws into the outer catch.
						exports.DataSource.DataView.Sort = "id";

						int index  = exports.DataSource.DataView.Find(siteNames[i]); 
						exportOptions[i].SiteFolderLocation = exports.DataSource.DataView[index].Row["location"].ToString();
						exportOptions[i].SiteName = exports.DataSource.DataView[index].Row["ouname"].ToString();
						exportOptions[i].SvcOptions = svcoptions;						
					}
					IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
					String taskid = provEngineConn.AsyncImportSites(exportOptions);
					ISPAdminGlobals.RedirectToAsyncStatusPage(taskid, "importorglist.aspx");
				}
			}catch(Exception ex){
				SetErrorMessage(_("MSGID_2E158759"), ex);
			
			}

				
		}
		
		private void InitializeComponent()
		{    
			Load += new System.EventHandler(Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

		}
	}

	internal class ExportFlipList : Fliplist
	{
		private MultiSelectColumn selcol;
		private string[] selectedValue;

		protected override void OnInit(EventArgs e)
		{
			ID = "sites";
			
			// Bound to the id column, so SelectedSiteList yields export ids, not site names.
			selcol = new MultiSelectColumn("selectSites", "id", _("MSGID_673"), false);
			AddColumn(selcol);
			AddColumn("ouname", _("MSGID_1035"), true, true, false);
			AddColumn("location", _("MSGID_1D3342B9"), true, false, true);
			AddColumn("datetimeofexport", _("MSGID_24005E4"), true, false, false);

		}
		public string[] SelectedSiteList
		{
			get
			{
				EnsureChildControls();
				return selcol.SelectedValue;
			}

			set
			{
				selectedValue = value;
			}
		}		
	}
	public class ExportListData : DBDataSource
	{			
		protected override DataView GetData(SearchObject search)
		{
			DataTable table = new DataTable("Fliplist Data Table");
			
			DataColumn column = new DataColumn("id", typeof (string));
			table.Columns.Add(column);
			table.Columns.Add(new DataColumn("ouname", typeof(string)));
			table.Columns.Add(new DataColumn("type", typeof(string)));
			table.Columns.Add(new DataColumn("location", typeof(string)));
			table.Columns.Add(new DataColumn("datetimeofexport", typeof(DateTime)));
			// The primary key on id makes a repeated id throw when its row is added.
			table.PrimaryKey = new DataColumn[]{column};
			// Restricts the engine's export list to site exports.
			search.AddComparison("Type", "Site");
			ExportList exportsites = ConnectionManager.CurrentProvEngine().GetExportList(search);
			
			itemCount = exportsites.totalCount;

			foreach(ExportImportData ous in exportsites.entries) {
				DataRow row = table.NewRow();

				row["id"] = ous.ID.ID.ToString();
				row["ouname"] = ous.OUName;
				row["type"] = ous.Type;
				row["location"] = ous.Location;
				DateTime exporttime = ous.DateTimeOfExport;
				// The offset is divided by 60 to get hours, so it is treated as minutes: an offset
				// of 120 moves the time back two hours.
				exporttime = exporttime.AddHours(-Globals.ClientTimezoneOffset() / 60d);
				// Formatting and parsing back in the current culture keeps only what the default
				// format shows, dropping fractions of a second.
				row["datetimeofexport"] = DateTime.Parse(exporttime.ToString(),CultureInfo.CurrentCulture);
				table.Rows.Add(row);
			}
			return table.DefaultView;
		}

		public override string GetSingleItemViewURL() 
		{
			if (DataView != null && DataView.Table != null && DataView.Table.Rows[0] != null) {
				return string.Format("overview.aspx?siteName={0}", (string) DataView.Table.Rows[0]["name"]);
			}
			// Returns null when no view or table is loaded.
			return null;
		}
	}
}
