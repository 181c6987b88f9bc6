/*
 * Builds and saves the site backup settings form: a choice between configuration-only and
 * configuration-plus-data backups, plus log-archiving rows when the site-level archive flag is on.
 * LoadForm fills the form from the stored "Settings"/"None" configuration, or saves defaults when
 * none comes back. SetData merges the form values with the stored ones and writes them back
 * through the provisioning engine. GetSettings caches its table in config, and SetData reads that
 * table after calling it.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP;
using Minonex.CP.common;
using Minonex.Lib.WVH;
using Minonex.WVH;


namespace Minonex.CP.siteadmin.exportimport {
    // Backup settings
    //*************************************************************
    internal class SettingsForm : FormTable
    {

        public string option;
        /// <summary>
        /// Table from the latest GetSettings call; SetData uses it to keep stored archive values
        /// when the form has no archive rows.
        /// </summary>
        Hashtable config;
        /// <summary>
		/// Initializes the form rows.
		/// </summary>
		protected override void OnInit(EventArgs e) 
		{
			Title =  _("MSGID_25F31768");

			RadioButtonsRow settings = new RadioButtonsRow("BackupType",_("MSGID_3ACAA372"));
			settings.AddItem("ConfigOnly", _("MSGID_E012051"));
			settings.AddItem("ConfigAndData", _("MSGID_1D8F762A"));
			
			
			// Items keep insertion order, so index 1 preselects ConfigAndData.
			settings.Items[1].Selected = true;	
			Rows.Add(settings);

            // SetData applies the same check: without these rows, the form yields no archive
            // values and the stored ones are reused.
            if (IsArchiveEnabled())
            {
                TitleRow lfile = new TitleRow("Log File Archiving");
			    Rows.Add(lfile);
                DotNetCheckBoxRow CheckBoxRow = new DotNetCheckBoxRow("archiveLog", _("Enable log file archiving"));
                Rows.Add(CheckBoxRow);

                // Range 0 to 9999; per the help text, 0 means no limit on the number of archives.
                RangeNumericRow filecount = new RangeNumericRow(
                    "FileCount",
                    _("Maximum number of archives"),
                    0,
                    9999
                    );
                filecount.EmbeddedHelpMsg = _("For unlimited number of archives, enter this value as 0");
                Rows.Add(filecount);
                RangeNumericRow filesize = new RangeNumericRow(
                   "LogFileSize",
                   _("Archive when the Log File Size[MB] reaches "),
                   0,
                   Int32.MaxValue
                   );
                filesize.EmbeddedHelpMsg = _("If log file size is set to 0 then all the log files will be archived irrespective of the file size.");
                Rows.Add(filesize);
            }
        }
        /// <summary>
        /// Fills the table with defaults, shows them on the form and saves them at once through
        /// SetData, so the next load finds stored settings.
        /// </summary>
        private void SaveDefaultproperties(Hashtable propdefault)
		{
			//Log Settings
			propdefault.Add("BackupType","ConfigAndData");

            propdefault.Add("archiveLog", "false");
            propdefault.Add("FileCount", "0");
            propdefault.Add("LogFileSize", "0");

			SetFormProperties(propdefault);
			//Save values
			SetData();


		}
		/// <summary>
		/// Loads Form
		/// </summary>
		public void LoadForm()
		{
			Hashtable settings =GetSettings();
			// Null only when the engine returns null without throwing. A thrown error yields an
			// empty table instead, which takes the normal path below.
			if(settings==null)
			{
				Hashtable propdefault = new Hashtable();
			
				SaveDefaultproperties(propdefault);
				return;
			}

		
			SetFormProperties(settings);
		}
		public void SetData() 
		{
			// setting data is being set
			Hashtable settings = GetSettings();


			
			EDictionary dict= new EDictionary(GetFormProperties());

            // With archiving off at site level, any stored archive settings are copied in, so
            // saving this form keeps them.
            if (!this.IsArchiveEnabled())
            {
                //For when siteadmin does not have this control enabled.

                if (config.ContainsKey("archiveLog"))
                {
                    dict["archiveLog"] = config["archiveLog"];
                    dict["FileCount"] = config["FileCount"];
                    dict["LogFileSize"] = config["LogFileSize"];
                }

            }
            else
            {
                // An unchecked archive box zeroes the count and size; for example, a submitted
                // count of 5 is written as 0. The archiveLog value must be a bool for this cast.
                if (dict.ContainsKey("archiveLog") && (bool)dict["archiveLog"] == false)
                {
                     dict["FileCount"] = (int)0;
                     dict["LogFileSize"] = (int)0;
               }
            }
            
			// The form has no skin rows, so the skin keys are copied from the stored settings into
			// the dictionary being written.
			if(settings.ContainsKey("CurrentSkin"))
				dict.Add("CurrentSkin",settings["CurrentSkin"]);
			if(settings.ContainsKey("DefaultSkin"))
				dict.Add("DefaultSkin",settings["DefaultSkin"]);

				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				provEngine.SetOUConfig("Settings", "None", dict);
			
			
		}
		private Hashtable GetSettings()
		{

			try 
			{
				// Reset first so a failed engine call cannot return a table left over from an
				// earlier call.
				config=null;
				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				config =(Hashtable)provEngine.GetOUConfig("Settings", "None");
				
			  
			}
			catch 
			{
				// Any failure here leaves callers with an empty table rather than an exception.
				if (config == null) 
				{
					config=new Hashtable();	
				}
			}
			return config;
		}
        /// <summary>
        /// Returns true only when the settings read for OUKey(1) contain EnableArchive set to true;
        /// a missing key gives false. Each call queries the engine again.
        /// </summary>
        private Boolean IsArchiveEnabled()
        {
            IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
            Hashtable siteConfig = (Hashtable)provEngine.GetConfigDataFromKey(new OUKey(1), "settings", "None");
            if (siteConfig.ContainsKey("EnableArchive"))
            {
                if ((bool)siteConfig["EnableArchive"] == true)
                    return true;
                else
                    return false;
            }
            return false;
        }
    }
}
