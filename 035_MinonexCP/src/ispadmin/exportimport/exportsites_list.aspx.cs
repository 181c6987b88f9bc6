/*
 * Lets an ISP admin export selected sites. RenderForm builds the site list, bound to
 * SitesListData, plus an Export button. The button's handler reads the ticked short names, loads
 * or defaults the export settings and starts an asynchronous export. The handler uses the sites
 * field set in RenderForm, so RenderForm must have run on the same request before the command is
 * handled. Exceptions thrown inside the handler are caught and shown as an error message.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;
using System.Collections;
using Minonex.CP.common;
using Minonex.WVH;
using Minonex.Lib.WVH;

namespace Minonex.CP.ispadmin.exportimport
{
	public class exportsites_list : ISPAdminPage
	{
		private SitesList sites;
		public override void RenderForm()
		{
			Html body = new Html();

			sites = new SitesList();
            HelpId = Globals.IsAppliance ? "exporting_a_site" : "list_organizations";
			
			sites.DataSource = new SitesListData();
			body += sites;
			body += Minonex.Lib.UI.HtmlUtil.Br();
			// Standard Export button
			Button ExportButton;		
			Panel mypanel = new Panel();
			mypanel.HorizontalAlign  = HorizontalAlign.Right;
			ExportButton = new Button();
			ExportButton.Text = _("MSGID_BE5E3F6");
			ExportButton.CssClass = "button";
			ExportButton.Command += new CommandEventHandler(ExportButton_Command);
			mypanel.Controls.Add(ExportButton);
			body += mypanel;
			SetHtml(body);
		}
		
		protected void ExportButton_Command(object sender, CommandEventArgs e)
		{
			try
			{
				string [] sitelist = sites.SelectedSiteList;
				// With nothing selected the handler does nothing: no export and no message.
				if (sitelist.Length > 0)
				{					
					Hashtable settings = new Hashtable();

					try
					{
						IProvEngineConn np = ConnectionManager.CurrentProvEngine();
						settings = (Hashtable)np.GetOUConfig("Settings","None");
					}
					catch
					{
						// When the settings cannot be read, settings is still the empty Hashtable,
						// so both defaults are added and a save is attempted; a failed save is
						// ignored.
						if(!settings.Contains("BackupType"))
							settings.Add("BackupType","ConfigAndData");
						if(!settings.Contains("UserOption"))
							settings.Add("UserOption","AdminOnly");

						try 
						{
							IProvEngineConn np = ConnectionManager.CurrentProvEngine();
							np.SetOUConfig("Settings", "None",(EDictionary)settings);
						}
						catch
						{}
					}

					// Also fills in any missing key when the read worked but returned incomplete
					// settings, then tries to save them.
					if(settings.Count <=0 || !settings.Contains("BackupType") || !settings.Contains("UserOption"))  
					{
						if(!settings.Contains("BackupType"))
							settings.Add("BackupType","ConfigAndData");
						if(!settings.Contains("UserOption"))
							settings.Add("UserOption","AdminOnly");

						try 
						{
							IProvEngineConn np = ConnectionManager.CurrentProvEngine();
							np.SetOUConfig("Settings", "None",(EDictionary)settings);
						}
						catch
						{}
					}
	
	
					ExportImportOptionsSite[] siteoptions = new ExportImportOptionsSite[sitelist.Length];
					
					// One SiteServiceOptions instance is shared by every site, so ConfigOnly
					// applies to all of them; only the BackupType value ConfigOnly sets it.
					SiteServiceOptions []  siteServiceOptions = new SiteServiceOptions[1];
					siteServiceOptions[0] = new SiteServiceOptions(); 
					if(settings["BackupType"].ToString() == "ConfigOnly") 
                    {
					    siteServiceOptions[0].ConfigOnly=true;
                    }
                    else
                        siteServiceOptions[0].ConfigOnly=false;

					for (int i = 0; i < sitelist.Length; i++)
					{
						siteoptions[i] = new ExportImportOptionsSite();
						siteoptions[i].WithAllServices = true;
						// Only the UserOption value AllUsers exports all users; any other value,
						// such as the default AdminOnly, sets WithAllUsers to false.
						if(settings["UserOption"].ToString() == "AllUsers") 
                        {
							siteoptions[i].WithAllUsers = true;
						}
						else
							siteoptions[i].WithAllUsers = false;
						
						siteoptions[i].SiteName = sitelist[i];
						siteoptions[i].SvcOptions = siteServiceOptions;
					} 
                    
                    IProvEngineConn notepad = ConnectionManager.CurrentProvEngine();
                    string procId = notepad.AsyncExportSites(siteoptions);
					// The export's process id is handed to the async status page.
					ISPAdminGlobals.RedirectToAsyncStatusPage(procId, "exportorglist.aspx");
				}
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_12143520"), ex);
			}
		}
	}

}
