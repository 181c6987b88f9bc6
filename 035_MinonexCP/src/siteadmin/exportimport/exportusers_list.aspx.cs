/*
 * Renders the user export page: a UsersList filled from UsersListData and a right-aligned export
 * button. The button handler reads the selected usernames and the "Settings" configuration. If
 * BackupType is missing, it adds ConfigAndData and tries to save the configuration, ignoring a
 * failed save. Every selected user becomes an export entry with all services and one shared option
 * object, whose ConfigOnly flag follows BackupType. The export starts asynchronously and the
 * browser goes to a status page; exceptions become an error message.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.siteadmin.users;
using System.Collections;
using WebPanel = System.Web.UI.WebControls.Panel;
using WebControl = System.Web.UI.WebControls.WebControl;
using Control = System.Web.UI.Control;
using TargetType = System.Web.UI.WebControls.Unit;
using HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign;
using CommandEventArgs = System.Web.UI.WebControls.CommandEventArgs;
using CommandEventHandler = System.Web.UI.WebControls.CommandEventHandler;

namespace Minonex.CP.siteadmin.exportimport
{
	public class exportusers_list : SiteAdminPage
	{
		/// <summary>
		/// Kept in a field so ExportButton_Command can read the selection from the list built in
		/// RenderForm.
		/// </summary>
		private UsersList users;
		
		public override void RenderForm()
		{
			Html html = new Html();

			users = new UsersList();

			if (Globals.IsAppliance) {
				HelpId = "exporting_a_site";
			} else {
				HelpId = "list_organizations";
			}
			
			users.DataSource = new UsersListData();
			
			html += users;
			html += Minonex.Lib.UI.HtmlUtil.Br();

			WebPanel exportButtonPanel = new WebPanel();
			
			exportButtonPanel.HorizontalAlign = HorizontalAlign.Right;
			
			System.Web.UI.WebControls.Button exportButton =	new System.Web.UI.WebControls.Button();

			exportButton.Text = this._("MSGID_BE5E3F6");
			exportButton.CssClass	=	"button";
			exportButton.Command += new CommandEventHandler(this.ExportButton_Command);

			exportButtonPanel.Controls.Add(exportButton);
			
			html += exportButtonPanel;

			SetHtml(html);
		}


		protected void ExportButton_Command(object sender, CommandEventArgs e)
		{			
			try
			{
				string []users = this.users.SelectedSiteList;

				// With nothing selected, nothing happens and no message is shown.
				if (users.Length > 0)
				{
          
          Hashtable settingsTable = new Hashtable();
          try
          {
            // If this read throws, the catch seeds BackupType as ConfigAndData and tries to save
            // it, ignoring a failed save.
            settingsTable = (Hashtable)ConnectionManager.CurrentProvEngine().GetOUConfig("Settings","None");
          }
          catch 
          {
            if (settingsTable==null) settingsTable = new Hashtable();
            settingsTable.Add("BackupType","ConfigAndData");

            try
            {
              ConnectionManager.CurrentProvEngine().SetOUConfig("Settings","None",new EDictionary(settingsTable));
            }
            catch {}

          }
          
          // Whichever path ran above, a table still missing BackupType gets ConfigAndData here, so
          // the lookup below finds a value.
          if (settingsTable.Count>0 && settingsTable.Contains("BackupType"))
          {
            // do nothing...
          }
          else
          {
            settingsTable.Add("BackupType","ConfigAndData");

            try
            {
              ConnectionManager.CurrentProvEngine().SetOUConfig("Settings","None",new EDictionary(settingsTable));
            }
            catch {}
          }
          

					ExportImportOptionsUser[] username = new ExportImportOptionsUser[users.Length];
					// One options object is shared by all entries, so every selected user is
					// exported with the same ConfigOnly choice.
					UserServiceOptions[] uo= new UserServiceOptions[1];
					uo[0]= new UserServiceOptions();
          // Only the exact string "ConfigOnly" selects a config-only export; ConfigAndData or any
          // other value exports data too.
          if (settingsTable["BackupType"].ToString()=="ConfigOnly")
          {
            uo[0].ConfigOnly=true;
          }
          else
          {
            uo[0].ConfigOnly=false;
          }

					int loop=0;
					for(loop=0;loop<users.Length;loop++)
					{
						username[loop] = new ExportImportOptionsUser();
						username[loop].WithAllServices = true;
						username[loop].UserName = users[loop];
						username[loop].SvcOptions = uo;
					}

					IProvEngineConn ipe = ConnectionManager.CurrentProvEngine();
					// The returned message ID lets the status page follow the export;
					// "exportuserlist.aspx" is passed along with it.
					string asyncMessageID = ipe.AsyncExportUsers(username);

					ISPAdminGlobals.RedirectToAsyncStatusPage(asyncMessageID, "exportuserlist.aspx");
				}
				
			}
			catch (Exception ex)
			{
				SetErrorMessage(this._("MSGID_12143520"), ex);
			}
		}
	}
}
