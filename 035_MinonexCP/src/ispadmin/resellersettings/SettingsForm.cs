/*
 * Defines the reseller settings form and a checkbox that injects a warning script. OnInit lays out
 * an alerts row and export and import options for every login. Encoding, quota threshold,
 * location, description, log archiving, application pool and password retrieval rows are added
 * only when Globals.IsISP is true. Both LoadForm overloads pass SetFormProperties a Hashtable
 * whose keys match the row names set in OnInit. The parameterless one supplies fixed defaults for
 * a new form, while the other copies stored values and fills in gaps for three keys.
 */
namespace Minonex.CP.ispadmin.resellersettings
{
	using System;
	using System.Collections;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.CP.Lib;

	public class SettingsForm : FormTable
	{
        protected override void OnInit(EventArgs e)  // Create the form body
		{
            Title = _("MSGID_2A85C38F");
			SubtitleRow sr = new SubtitleRow("Alerts");
			Rows.Add(sr);	
			
			// Required row. EncodeHtml is turned off, which lets the <br> markup that
			// LoadForm(data) inserts in view mode reach the page as markup.
			TextBoxRow tb = new TextBoxRow("alerts",_("MSGID_1111"),FormTableFlags.Required);
			tb.EmbeddedHelpMsg = _("MSGID_15EA4985");
			tb.EncodeHtml = false;			
			Rows.Add(tb);

            // Rows in this block exist only for ISP logins; LoadForm() adds defaults for these two
            // keys under the same condition.
            if (Globals.IsISP)
            {
                TextBoxRow tb1 = new TextBoxRow("encodingType", _("MSGID_106A97D6"));
                tb1.Required = true;
                Rows.Add(tb1);

                // Accepts values from 1 to 100; both LoadForm overloads fall back to 80 when no
                // value is stored.
                RangeNumericRow nr = new RangeNumericRow("QuotaUsageThreshold", _("% Quota usage threshold"), 1, 100);
                nr.EmbeddedHelpMsg = _("Quota usage emails will be generated when the quota usage exceeds percentage of specified value.") + " "
                                        + _("Value should be between 1 to 100.");
                Rows.Add(nr);
            }
			SubtitleRow oSR = new SubtitleRow("Export import settings");
			Rows.Add(oSR);

            if (Globals.IsISP)
            {
                TextBoxRow tb2 = new TextBoxRow("Location", _("MSGID_1D3342B9"));
                tb2.EmbeddedHelpMsg = _("MSGID_133DC3DD");
                Rows.Add(tb2);

                TextBoxRow tb3 = new TextBoxRow("Description", _("MSGID_535"));
                Rows.Add(tb3);
            }

            RadioButtonsRow rb = new RadioButtonsRow("BackupType", _("MSGID_28C7A90F"));
            rb.AddItem("ConfigOnly", _("MSGID_E012051"));
            rb.AddItem("ConfigAndData", _("MSGID_1D8F762A"));
            // Preselects the second item, ConfigAndData, which is also the value LoadForm() passes
            // as the default.
            rb.Items[1].Selected = true;
            Rows.Add(rb);

            // No item is preselected here; LoadForm() supplies AdminOnly as the default.
            RadioButtonsRow rb1 = new RadioButtonsRow("UserOption", _("MSGID_126C37A"));
            rb1.AddItem("AllUsers", _("MSGID_351BE9A0"));
            rb1.AddItem("AdminOnly", _("MSGID_15ED14C6"));
            Rows.Add(rb1);

            if (Globals.IsISP)
            {
                // Log file archiving
                SubtitleRow oLogArchiveSR = new SubtitleRow("Log File Archiving");
                Rows.Add(oLogArchiveSR);
                // Enable log archiving
                DotNetCheckBoxRow EnableLogArchiving = new DotNetCheckBoxRow("EnableArchive", _("Enable log file archiving "));
                Rows.Add(EnableLogArchiving);
                //Archive Options 
                RadioButtonsRow logArchiveOption = new RadioButtonsRow("MoveDeleteFiles", _("Move or delete files "));
                logArchiveOption.AddItem("DeleteFiles", _("Delete Files"));
                logArchiveOption.AddItem("MoveFiles", _("Move Files"));
                Rows.Add(logArchiveOption);
                TextBoxRow logFilePath = new TextBoxRow("LogFilePath", _("Location"));
                logFilePath.EmbeddedHelpMsg = _("Location to move log files");
                Rows.Add(logFilePath);


                // Items are added by label only; LoadForm() passes Daily as the default for this
                // row.
                AutoRadioButtonsRow rbLogRotate = new AutoRadioButtonsRow("LogRotate",_("Log Archive Schedule"));
                rbLogRotate.AddItem(_("MSGID_WVH_11483F75"));
                rbLogRotate.AddItem(_("MSGID_WVH_FA0F637"));
                rbLogRotate.AddItem(_("MSGID_WVH_14AB4F28"));
                rbLogRotate.AddItem(_("MSGID_WVH_2DE8D342"));
                Rows.Add(rbLogRotate);
                SubtitleRow IISappPool = new SubtitleRow(_("MSGID_1D9CF73B"));
                Rows.Add(IISappPool);
                // Its stored value must be a bool, because LoadForm(data) casts it directly.
                CheckBoxRow checkBoxRow = new CheckBoxRow("switchASPNetVersion", _("MSGID_22925BC1"), Globals.LoginLevelData["IconPath"].ToString());
                Rows.Add(checkBoxRow);

                //Password retrieval customization
                SubtitleRow sr1 = new SubtitleRow(_("Password Retrieval Threshold "));
                Rows.Add(sr1);

                // Required row; the default is 5, both for a new form and when no value is stored.
                NumericRow nr1 = new NumericRow("PasswordRetrievalThreshold", _("Password Retrieval Threshold"), FormTableFlags.Required);
                Rows.Add(nr1);
            }
		}
		/// <summary>
		/// Defaults for a blank form. Location, Description and the remaining keys are always
		/// added, while encodingType and QuotaUsageThreshold are added only for ISP logins.
		/// </summary>
		public void LoadForm() // Set defaults for the form
		{	
			Hashtable rh = new Hashtable();
			rh.Add("alerts", "");
            rh.Add("Location", "");
            if (Globals.IsISP)
            {
                rh.Add("encodingType", "utf-8");
                rh.Add("QuotaUsageThreshold", "80");
            }
			rh.Add("Description","");
			rh.Add("BackupType", "ConfigAndData");
			rh.Add("UserOption","AdminOnly");
			rh.Add("switchASPNetVersion",false);
            rh.Add("MoveDeleteFiles", "DeleteFiles");
            rh.Add("LogFilePath", "");
            rh.Add("LogRotate", "Daily");
            rh.Add("EnableArchive", false);
            rh.Add("PasswordRetrievalThreshold", 5);
			SetFormProperties(rh);
		}		

		/// <summary>
		/// Copies only the keys present in data, so a missing key gets no entry. The exceptions are
		/// QuotaUsageThreshold (80), encodingType (utf-8) and PasswordRetrievalThreshold (5), which
		/// always receive a value.
		/// </summary>
		public void LoadForm(Minonex.Lib.WVH.EDictionary data) // Fill dropdown lists, fill form fields with data
		{
			Hashtable rh = new Hashtable();
			if (data.ContainsKey("alerts")) {
				// In view mode the semicolon-separated list is shown one entry per line, so a;b
				// becomes a<br>b; in other modes the raw value is kept for editing.
				if (Mode == FormTableMode.View) {
					string Addlist = data["alerts"].ToString();
					Addlist = Addlist.Replace(";", "<br>");
					rh.Add("alerts", Addlist);
				}
				else {						
					rh.Add("alerts", data["alerts"]);
				}				
			}
			if (data.ContainsKey("QuotaUsageThreshold")) 
			{
				rh.Add("QuotaUsageThreshold", data["QuotaUsageThreshold"]);
			}
			else
			{
				rh.Add("QuotaUsageThreshold", 80);
			}

			if (data.ContainsKey("Location")) 
			{
				rh.Add("Location", data["Location"]);
			}
            if (data.ContainsKey("encodingType"))
            {
                rh.Add("encodingType", data["encodingType"]);
            }
            else
            {
                rh.Add("encodingType", "utf-8");
            }
			if(data.ContainsKey("Description"))
			{
				rh.Add("Description",data["Description"]);
			}
			if(data.ContainsKey("BackupType"))
			{
				rh.Add("BackupType",data["BackupType"]);
			}
			if(data.ContainsKey("UserOption"))
			{
				rh.Add("UserOption",data["UserOption"]);
			}
			if(data.ContainsKey("switchASPNetVersion"))
			{
				// The cast throws if the stored value is not a boxed bool.
				rh.Add("switchASPNetVersion",(bool)data["switchASPNetVersion"]);
			}
            if (data.ContainsKey("MoveDeleteFiles"))
            {
                rh.Add("MoveDeleteFiles", data["MoveDeleteFiles"]);
            }
            if (data.ContainsKey("LogFilePath"))
            {
                rh.Add("LogFilePath", data["LogFilePath"]);
            }
            if (data.ContainsKey("LogRotate"))
            {
                rh.Add("LogRotate", data["LogRotate"]);
            }
            if (data.ContainsKey("EnableArchive"))
            {
                rh.Add("EnableArchive", data["EnableArchive"]);
            }
            if (data.ContainsKey("PasswordRetrievalThreshold"))
            {
                rh.Add("PasswordRetrievalThreshold", data["PasswordRetrievalThreshold"]);
            }
            else
            {
                rh.Add("PasswordRetrievalThreshold", 5);
            }
			// Skin settings are passed through only when present, under the keys held in the two
			// constants.
			if(data.ContainsKey(Minonex.WVH.Constants.SKIN_CONFIG_CURRENT))
			{
				rh.Add(Minonex.WVH.Constants.SKIN_CONFIG_CURRENT, data[Minonex.WVH.Constants.SKIN_CONFIG_CURRENT]);
			}
			if(data.ContainsKey(Minonex.WVH.Constants.SKIN_CONFIG_DEFAULT))
			{
				rh.Add(Minonex.WVH.Constants.SKIN_CONFIG_DEFAULT, data[Minonex.WVH.Constants.SKIN_CONFIG_DEFAULT]);
			}
			SetFormProperties(rh);
		}
	}

    /// <summary>
    /// Checkbox that, before rendering, registers a startup script defining ShowWarning, which
    /// alerts about report display when the given checkbox is checked.
    /// </summary>
    public class DotNetCheckBox : CheckBox
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!this.Page.ClientScript.IsStartupScriptRegistered("check_all_script"))
            {
                string script = "<script language=\"JavaScript\">\n" +
                            "function ShowWarning(checkbox_id) {\n" + 
                            "   if (checkbox_id.checked == true)\n" +
                            "   alert('WARNING:Urchin and Webalizer reports may not be displayed properly if log archiving is enabled.');\n" +
                             "   }\n" +
                            "</script>\n";
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "check_all_script", script);
            }
        }
    }
}
