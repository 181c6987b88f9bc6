/*
 * Lists user export backups in a selectable fliplist and starts an asynchronous import of the
 * checked entries. ExportListData builds rows keyed by export ID, and ExportFlipList's selection
 * column is bound to that ID, so the selected values are export IDs. ImportButton_Command first
 * makes sure the OU's "Settings" config has a BackupType, storing "ConfigAndData" if it is
 * missing. It then builds one import option set per selected export, using the location and name
 * from the list rows. It finishes by handing the job to the engine and redirecting to the async
 * status page.
 */
namespace Minonex.CP.siteadmin.exportimport
{
	using System;
	using System.Data;
	using System.Web.UI;
	using System.Web.UI.WebControls;
    using Minonex.CP;   
    using Minonex.CP.Lib;
    using Minonex.WVH;

	using Minonex.Lib;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.WVH;
	using System.Collections;
	using Key = Minonex.WVH.Key;
	using System.Globalization;    

	public class importusers_list : SiteAdminPage
	{
		/// <summary>
		/// Created in RenderForm; the import handler reads its selection and data source.
		/// </summary>
		private ExportFlipList exports;
		
		public override void RenderForm()
		{
			Html html = new Html();
			this.exports = new ExportFlipList();			
			// Chooses the help topic by deployment type.
			if(Globals.IsAppliance)
			{
				HelpId = "importing_a_site";
			}
			else
			{
				HelpId = "list_organizations";
		    }

            
			this.exports.DataSource = new ExportListData();
			html+= exports;
			html+= HtmlUtil.Br();

			Panel panel = new Panel();
			panel.HorizontalAlign = HorizontalAlign.Right;
			Button button = new Button();
			button.Text = _("MSGID_12531262");
			button.CssClass = "button";
			button.Command += new CommandEventHandler(ImportButton_Command);
			panel.Controls.Add(button);
			html += panel; 

			SetHtml(html);
		}

		protected void ImportButton_Command(object sender, CommandEventArgs e)
		{
			try 
			{
				string[] users;
					
				// These are values from the "id" column; with nothing selected the handler does
				// nothing.
				users = exports.SelectedUserList;
				if (users.Length > 0) 
				{ 
                 
					Hashtable backupConfigOptions = new Hashtable();
					// If reading the config throws, a default BackupType is added and written
					// back. Write failures are ignored, so the import still runs with the default
					// held in memory.
					try
					{  
						backupConfigOptions = (Hashtable)ConnectionManager.CurrentProvEngine().GetOUConfig("Settings", "None");
					}
					catch
					{
						if(backupConfigOptions == null)
						{
							backupConfigOptions = new Hashtable();
						}
						backupConfigOptions.Add("BackupType", "ConfigAndData");
						try
						{
							ConnectionManager.CurrentProvEngine().SetOUConfig("Settings", "None", (EDictionary)backupConfigOptions);
						}
						catch 
						{
						}
					}

					// Covers a config that was read without error but has no BackupType entry.
					if(backupConfigOptions.Count <= 0 || !backupConfigOptions.Contains("BackupType"))
					{
						backupConfigOptions.Add("BackupType", "ConfigAndData");
						try
						{
							ConnectionManager.CurrentProvEngine().SetOUConfig("Settings", "None", (EDictionary)backupConfigOptions);	
						}
						catch 
						{
						}
					}

					ExportImportOptionsUser[] expFromBackupOptions = new ExportImportOptionsUser [users.Length];
					// One options array is shared by every selected user.
					UserServiceOptions[] suo = new UserServiceOptions[1];
					suo[0] = new UserServiceOptions();
					// Only the exact value "ConfigOnly" limits the import to configuration; any
					// other value imports data as well.
					if(backupConfigOptions["BackupType"].ToString() == "ConfigOnly")
					{
						suo[0].ConfigOnly = true;
					}
					else
					{
						suo[0].ConfigOnly= false;
					}
					DataRow foundUser;
					for (int i = 0; i < users.Length; i++)
					{	 
						expFromBackupOptions[i] = new ExportImportOptionsUser();
						expFromBackupOptions[i].WithAllServices = true;
						foundUser = exports.DataSource.DataView.Table.Rows.Find(users[i]);
						// DataView.Find searches the sort column, so sorting by "id" lets the next
						// line find the row index for the export ID.
						exports.DataSource.DataView.Sort = "id";
							
						int index = exports.DataSource.DataView.Find(users[i]);
						// "Location" resolves to the "location" column because DataRow column
						// lookup falls back to a case-insensitive match.
						expFromBackupOptions[i].UserFolderLocation = exports.DataSource.DataView[index].Row["Location"].ToString();
						expFromBackupOptions[i].UserName = exports.DataSource.DataView[index].Row["ouname"].ToString();
						expFromBackupOptions[i].SvcOptions = suo;
					}
						
					IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
						
					string AsyncOpID;
						
					// The returned operation ID, together with the page to return to, drives the
					// status page.
					AsyncOpID = conn.AsyncImportUsersFromBackup(expFromBackupOptions);
						
					Minonex.CP.Lib.ISPAdminGlobals.RedirectToAsyncStatusPage(AsyncOpID, "importuserlist.aspx");
				}
					
			}
			catch (Exception ex)
			{
				// Any failure above is shown as a page error instead of being thrown.
				this.SetErrorMessage(_("MSGID_2E158759"), ex);
			}
		} 

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}

	class ExportFlipList : Fliplist
	{
		private MultiSelectColumn selcol;
		private string[] selectedValue;

		protected override void OnInit(EventArgs e)
		{
			this.ID = "Users";
			Title = _("MSGID_2D0C1A0E"); 

			// The selection column is bound to "id", so SelectedUserList returns export IDs.
			this.selcol = new MultiSelectColumn("selectusers", "id", _("MSGID_673"), false);
			AddColumn(this.selcol);
			AddColumn("ouname", _("MSGID_1035"), true, true, false); 
			AddColumn("location", _("MSGID_1D3342B9"), true, false, true); 
			AddColumn("datetimeofexport", _("MSGID_24005E4"), true ,false, false);

		}

		public string[] SelectedUserList
		{
			get
			{
				// Child controls are built first, so the selection column exists before it is
				// read.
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
		/// <summary>
		/// Builds a table keyed on "id", so Rows.Find works, and only asks the engine for exports
		/// of type "User".
		/// </summary>
		protected override DataView GetData(SearchObject search)
		{
			DataTable users = new DataTable("Fliplist Data Table");
					
			DataColumn id		= new DataColumn("id", typeof(string));

			users.Columns.Add(id);
			users.Columns.Add(new DataColumn("ouname", typeof(string))); 
			users.Columns.Add(new DataColumn("type", typeof(string))); 
			users.Columns.Add(new DataColumn("location",typeof(string)));
			users.Columns.Add(new DataColumn("datetimeofexport",typeof(DateTime)));

			users.PrimaryKey = new DataColumn[] { id }; // set index

			search.AddComparison("Type", "User");
			 
			ExportList el = ConnectionManager.CurrentProvEngine().GetExportList(search);
				
			// Holds the total reported by the engine, not the number of entries added here.
			itemCount = el.totalCount;
			DateTime dottoffset;
				
			foreach (ExportImportData eid in el.entries)
			{
				DataRow newRow = users.NewRow();
				newRow["id"] = eid.ID.ID.ToString();
				newRow["ouname"] = eid.OUName;
				newRow["type"] = eid.Type;
				newRow["location"] = eid.Location;
				dottoffset = eid.DateTimeOfExport;
				// Divides the client offset by -60 to get hours, so 300 moves the time back 5
				// hours and -120 moves it forward 2.
				dottoffset = dottoffset.AddHours(Globals.ClientTimezoneOffset()/-60.0);
				// Round-tripping through the current culture's default string drops fractions of a
				// second.
				newRow["datetimeofexport"] = DateTime.Parse(dottoffset.ToString(), CultureInfo.CurrentCulture);
				users.Rows.Add(newRow);
			}
			
			return users.DefaultView;
		}

		/// <summary>
		/// Builds an overview link from the first row's "name" value, or returns null when there is
		/// no view or table.
		/// </summary>
		public override string GetSingleItemViewURL() 
		{
			if(this.DataView != null && DataView.Table != null && DataView.Table.Rows[0] != null)
			{
				string URL = string.Format("overview.aspx?userName={0}", 
					(string)this.DataView.Table.Rows[0]["name"]);
				return URL; 
			}

			return(null);
		}
	}
}
