/*
 * Edits the "Settings"/"None" configuration that is read from and written to the provisioning
 * engine, and keeps the Windows scheduled tasks for log archiving and automatic download in line
 * with it. RenderForm builds an edit-mode SettingsForm wired to Form_Action_Handler and reads the
 * stored config into the config field. On the first request, Page_Load fills the form from that
 * config. On save, the form values reach UpdateSettings either directly or, when a MoveDeleteFiles
 * entry is present, after the log-archive check in SaveISPAdminData. UpdateSettings keeps the
 * stored skin entries, normalizes the archive fields, writes the config and then creates or
 * deletes the tasks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Text;
using System.Text.RegularExpressions;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.Lib.Web.WVH;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.UI;
using System.Diagnostics;
using Minonex.Lib.Backend;
using Microsoft.Win32;

namespace Minonex.CP.ispadmin.resellersettings {
	/// <summary>Provides interface for modifying current settings.</summary>
	public class OverviewSettings : ISPAdminPage
	{
        /// <summary>
        /// Set by RenderForm from GetSettings; it is null when that read failed, and Page_Load then
        /// lets the form load itself with the parameterless LoadForm.
        /// </summary>
        private Minonex.Lib.WVH.EDictionary config;

        private void Page_Load( object sender, EventArgs e )
		{
			if( !this.Page.IsPostBack )
			{
				EnsureChildControls();
                if (config != null)
                {
                    this.settings.LoadForm(config);
                    return;
                }

                this.settings.LoadForm();
			}
		}

        private SettingsForm settings;
        

		/// <summary>Renders the page within the MMC console.</summary>
		public override void RenderForm()
		{	
			Html el = new Html();
			
			settings = new SettingsForm();
			settings.Title = _("MSGID_57");
            HelpId = "settings";
       

	
			settings.Command += new System.Web.UI.WebControls.CommandEventHandler( Form_Action_Handler );
			settings.Mode = FormTable.FormTableMode.Edit ;

            //Get data from database

            config = GetSettings();

			el += settings;

			SetHtml( el );
				
			
		}

		/// <summary>Handles the form's events (submit/cancel/delete, etc.)</summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">command event args</param>
		private void Form_Action_Handler( object sender, System.Web.UI.WebControls.CommandEventArgs e )
		{
            // Only "save" and "cancel" are handled; any other command name does nothing.
            switch (e.CommandName)
            {
                case "save":
                    // An invalid page stops the save before anything is read or written, so the
                    // validators' messages are what the user sees.
                    if (!Page.IsValid)
                        break;
                    try
                    {

                        //no UI restrictions is done for the ISP Admin Settings for the reseller Panel

                        EDictionary mydictionary = new EDictionary(settings.GetFormProperties());
                        // The presence of this key picks the path: with it, the archive fields are
                        // checked first; without it, the values are written straight away and the
                        // redirect does not end the response.
                        if (mydictionary.ContainsKey("MoveDeleteFiles"))
                        {
                            SaveISPAdminData(mydictionary);

                        }
                        else
                        {
                            UpdateSettings();
                            Response.Redirect("..\\default.aspx", false);
                        }

                    }
                    catch (ArgumentException ae)
                    {
                        // ArgumentException gets its own message; one source is an unknown
                        // encoding name, which UpdateSettings rejects before writing.
                        SetErrorMessage(_("MSGID_150F6D27"), ae);
                    }
                    catch (Exception ex)
                    {
                        SetErrorMessage(_("MSGID_546"), ex);
                    }
                    break;

                case "cancel":
                    Response.Redirect("..\\default.aspx");
                    break;
            }
            
        }


        /// <summary>
        /// Writes and redirects only when both checks pass. Otherwise it returns and the page
        /// stays, showing any message that IsValidLogArchiveData set. An exception from the checks
        /// or from UpdateSettings ends the save here and does not reach Form_Action_Handler.
        /// </summary>
        private void SaveISPAdminData(EDictionary data)
        {
            //double check

            try
            {
                if (IsValidLogArchiveData(data) && IsValidAutoDownloadData(data))
                {
                    UpdateSettings();
                    Response.Redirect("..\\default.aspx");
                }
                
            }
            catch (Exception)
            {
               
            }

        }

        /// <summary>
        /// Builds the dictionary to store from the form values, with CurrentSkin and DefaultSkin
        /// copied from the stored config so that the write keeps them.
        /// </summary>
        private void UpdateSettings()
        {
            try
            {
                EDictionary objconfig = new EDictionary(GetSettings());

                EDictionary mydictionary = new EDictionary(settings.GetFormProperties());
                if (objconfig.ContainsKey("CurrentSkin"))
                {
                    mydictionary.Add("CurrentSkin", objconfig["CurrentSkin"]);
                }

                if (objconfig.ContainsKey("DefaultSkin"))
                {
                    mydictionary.Add("DefaultSkin", objconfig["DefaultSkin"]);
                }
    
                IProvEngineConn provisioningEngine = ConnectionManager.CurrentProvEngine();

                if (mydictionary.ContainsKey("encodingType"))
                {
                    string EncodingType = (string)mydictionary["encodingType"];

                    // Called only as a check: an unknown encoding name throws ArgumentException,
                    // so nothing is written.
                    Encoding.GetEncoding(EncodingType);
                   
                }
                if (mydictionary.ContainsKey("MoveDeleteFiles"))
                {
                    // Normalizes the archive fields: with archiving off, the mode is forced to
                    // DeleteFiles, and DeleteFiles always clears LogFilePath. For example,
                    // EnableArchive false with a path of D:\logs is stored as DeleteFiles with an
                    // empty path.
                    if (!(bool)mydictionary["EnableArchive"])
                        mydictionary["MoveDeleteFiles"] = "DeleteFiles";

                    if (mydictionary["MoveDeleteFiles"].ToString() == "DeleteFiles")
                        mydictionary["LogFilePath"] = "";

                }

                // The config is written before the scheduled tasks change, so a task failure below
                // still leaves the new config stored.
                provisioningEngine.SetOUConfig("Settings", "None", mydictionary);

                if (mydictionary.ContainsKey("EnableArchive"))
                {
                    if ((bool)mydictionary["EnableArchive"])
                    {
                        // A DBNull LogRotate creates no task and leaves any existing LogArchive
                        // task as it is.
                        if (mydictionary["LogRotate"] != DBNull.Value)
                        {

                            RunLogRotate(mydictionary["LogRotate"].ToString());
                        }
                    }
                    else
                    {
                        DeleteLogRotate();

                    }
                }

                // Same pattern as the archive block: when enabled, the task is created from
                // DownloadSchedule; when disabled, the task is deleted.
                if (mydictionary.ContainsKey("EnableAutoDownload"))
                {
                    if ((bool)mydictionary["EnableAutoDownload"])
                    {
                        CreateDownloadSchedule(mydictionary["DownloadSchedule"].ToString());

                    }
                    else
                    {
                        DeleteDownloadSchedule();   
                    }     
                  
                }


            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns null when the provisioning engine call fails, after setting an error message for
        /// the page.
        /// </summary>
        private EDictionary GetSettings()
        {
            EDictionary obj = null;
            try
            {
                IProvEngineConn provisioningEngine = ConnectionManager.CurrentProvEngine();
                obj = provisioningEngine.GetOUConfig("Settings", "None");

            }

            catch (Exception e)
            {
                SetErrorMessage(_("MSGID_360"), e);
            }
            return obj;
           
        }

        

        /// <summary>
        /// Regex.Match returns the first match, and because of the trailing * it starts at position
        /// 0 and stops at the first character outside the class. Comparing that match with the
        /// whole input therefore requires every character to be in the class. For example, "D:\logs
        /// 2" passes, but "D:\logs*" matches only "D:\logs" and fails. An empty string matches
        /// itself and passes.
        /// </summary>
        private bool isValidPath( string sitedatapath)
        {

            string regExpression = "([a-zA-Z0-9-._#:\\\\\\s])*";
            Match Match = Regex.Match(sitedatapath, regExpression);

            if (Match.ToString() != sitedatapath)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the first two characters as the WMI Win32_LogicalDisk device id, so "D:\data"
        /// queries "D:". Only NTFS gives true, and any failure, including input shorter than two
        /// characters, gives false.
        /// </summary>
        private bool isValidDrive(string sitedatapath)
        {

            try
            {
 
                System.Management.ManagementObject disk = new System.Management.ManagementObject("win32_logicaldisk.deviceid=\"" +
                                                            sitedatapath.Substring(0, 2) +
                            "\"");
                disk.Get();

                string logicalFileSystem = disk["FileSystem"].ToString();

                if (logicalFileSystem == "NTFS")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The order of the checks matters: DeleteFiles passes without looking at anything else,
        /// and archiving off passes too. Archiving on needs a path that passes isValidPath.
        /// DBNull.Value.ToString() is an empty string, so an empty path gets the "provide location"
        /// message. A missing key or a failed cast ends in the catch and returns false with no
        /// message.
        /// </summary>
        private bool IsValidLogArchiveData(EDictionary data)
        {
            try
            {
                if (data["MoveDeleteFiles"].ToString() == "DeleteFiles")
                {
                    return true;
                }
                if ((bool)data["EnableArchive"])
                {
                    if (data["LogFilePath"].ToString() != DBNull.Value.ToString())
                    {
                        if (isValidPath((string)data["LogFilePath"].ToString()))
                        {
                            return true;
                            
                        }
                        else
                        {
                            this.SetErrorMessage(_("Log File archive path contains invalid characters"));
                            return false;

                        }

                    }
                    
                    else
                    {
                        this.SetErrorMessage(_("Please provide location to move log files"));
                        return false;

                    }
                }
                else
                {
                    return true;
                }
                
            }
            catch (Exception)
            {
                return false;
                
            }

        }

        private bool IsValidAutoDownloadData(EDictionary data)
        {

            try
            {
               
                return true;
               
            }
            catch(Exception)
            {
                return false;

            }
            

        }
        
        /// <summary>
        /// A path containing a double quote is rejected because the path is wrapped in quotes
        /// inside the argument string. For D:\logs the arguments become "D:\logs"
        /// WVH_ANON_USERS_GROUP -grant RX CN.
        /// </summary>
        private void GrantPermission(string sitedatapath)
        {
            //the local user should not be granted permission that will be taken care in other place 
            
            //the anonymous user (WVH_ANON_USERS_GROUP) needs to have RX permission to the folder

            if (sitedatapath != null && sitedatapath.IndexOf('"') >= 0)
                return;

            string param = "\"" + sitedatapath + "\"" + " WVH_ANON_USERS_GROUP -grant RX CN";

            ExecuteCommand("setacl.exe", param);
        }

        /// <summary>
        /// Maps the codes to a task named LogArchive that runs as SYSTEM: "0" runs hourly, "1"
        /// daily at 13:30, "2" weekly on Monday at 13:30 and "3" monthly on day 1 at 13:30. Any
        /// other code leaves param empty.
        /// </summary>
        private void RunLogRotate(string dur)
        {
            
            string param = "";
            string param2 = "";

            switch (dur)
            {
                case "0" :
                    param = "/Create /RU SYSTEM /SC HOURLY /F /TN LogArchive  /TR ";

                    break;

                case "1" :
                    param = "/Create /RU SYSTEM /SC DAILY /F /st 13:30:00  /TN LogArchive /TR ";
                    break;
                
                case "2":
                    param = "/Create /RU SYSTEM /SC WEEKLY /F /d MON /st 13:30:00 /TN LogArchive /TR ";
                    break;
                
                case "3":
                    param = "/Create /RU SYSTEM /SC MONTHLY /F /mo 1 /d 1 /st 13:30:00 /TN LogArchive /TR ";
                break;

            }

            // The install path is joined directly to "cp\admin\bin\...", so the path read from the
            // registry is expected to end with a backslash.
            param2 = RegistryManager.GetValue(Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance", "InstallPath");
           
            try
            {
                Util.Run("SCHTASKS.exe", param + "\"\\\"" + param2 + "cp\\admin\\bin\\LogArchiveUtility.exe\"");
                
            }
            catch (Exception)
            {
                // On failure the task is deleted and created once more; if this second attempt
                // throws, the exception propagates to UpdateSettings and on to its caller.
                Util.Run("SCHTASKS.exe", " /delete /TN LogArchive /f ");
                Util.Run("SCHTASKS.exe", param + "\"\\\"" + param2 + "cp\\admin\\bin\\LogArchiveUtility.exe\"");
                
            }
        }

        /// <summary>
        /// Errors are ignored, for example when no LogArchive task exists.
        /// </summary>
        private void DeleteLogRotate()
        {
            try
            {
                Util.Run("SCHTASKS.exe", " /delete /TN LogArchive /f ");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Blocks the request until the process exits; any failure to start it or to wait for it is
        /// ignored.
        /// </summary>
        private void ExecuteCommand(string Command, string args)
        {
            try
            {
                System.Diagnostics.Process ExternalProcess = new System.Diagnostics.Process();
                ExternalProcess.StartInfo.FileName = Command;
                ExternalProcess.StartInfo.UseShellExecute = false;
                ExternalProcess.StartInfo.RedirectStandardOutput = true;
                ExternalProcess.StartInfo.Arguments = args;
                ExternalProcess.Start();
                ExternalProcess.WaitForExit();

                ExternalProcess.Close();

            }
            catch
            {
            }
        }

        /// <summary>
        /// Same scheme as RunLogRotate for a task named AutoDownload: "0" runs daily, "1" weekly on
        /// Monday and "2" monthly on day 1, each at 02:00, with the same single delete-and-retry on
        /// failure.
        /// </summary>
        private void CreateDownloadSchedule(string dur)
        {

            string param = "";
            string param2 = "";

            switch (dur)
            {
                case "0":
                    param = "/Create /RU SYSTEM /SC DAILY /F /st 02:00:00  /TN AutoDownload /TR ";
                    break;

                case "1":
                    param = "/Create /RU SYSTEM /SC WEEKLY /F /d MON /st 02:00:00 /TN AutoDownload /TR ";
                    break;

                case "2":
                    param = "/Create /RU SYSTEM /SC MONTHLY /F /mo 1 /d 1 /st 02:00:00 /TN AutoDownload /TR ";
                    break;

            }

            param2 = RegistryManager.GetValue(Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance", "InstallPath");

            try
            {
                Util.Run("SCHTASKS.exe", param + "\"\\\"" + param2 + "cp\\admin\\bin\\AutoDownloader.exe\"");

            }
            catch (Exception)
            {

                Util.Run("SCHTASKS.exe", " /delete /TN AutoDownload /f ");
                Util.Run("SCHTASKS.exe", param + "\"\\\"" + param2 + "cp\\admin\\bin\\AutoDownloader.exe\"");

            }

        }

        /// <summary>
        /// Errors are ignored, for example when no AutoDownload task exists.
        /// </summary>
        private void DeleteDownloadSchedule()
        {

            try
            {
                Util.Run("SCHTASKS.exe", " /delete /TN AutoDownload /f ");
            }
            catch (Exception)
            {
            }


        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
