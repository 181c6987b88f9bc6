/*
 * Edit form for four global FrontPage checkboxes: NoIndexServer, RestrictWindowsAccountVisibility,
 * ListSystemDSNs and NoExecutableCgiUpload. OnInit builds the rows with buttons shown. LoadForm
 * fills them from a FrontPageSCIConfig, and SetErrorMessage swaps the whole form for a single
 * status row.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using System.Collections;


namespace Minonex.Services.FrontPage
{
	public class FrontPageISPConfigureForm : FormTable
	{
		public FrontPageISPConfigureForm()
		{
		}

		protected override void OnInit(System.EventArgs e) 
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_D4930A6")));

			Minonex.Lib.UI.FormTable.CheckBoxRow FPNoIndexServer = new Minonex.Lib.UI.FormTable.CheckBoxRow("NoIndexServer", _("MSGID_WVH_2A53F02A"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(FPNoIndexServer); 

			Minonex.Lib.UI.FormTable.CheckBoxRow FPRestrictWindowsAccountVisibility = new Minonex.Lib.UI.FormTable.CheckBoxRow("RestrictWindowsAccountVisibility", _("MSGID_WVH_6D3A076"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(FPRestrictWindowsAccountVisibility); 

			Minonex.Lib.UI.FormTable.CheckBoxRow FPListSystemDSNs = new Minonex.Lib.UI.FormTable.CheckBoxRow("ListSystemDSNs", _("MSGID_WVH_4886D8C"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(FPListSystemDSNs); 
			Minonex.Lib.UI.FormTable.CheckBoxRow FPNoExecutableCgiUpload = new Minonex.Lib.UI.FormTable.CheckBoxRow("NoExecutableCgiUpload", _("MSGID_WVH_32942D81"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(FPNoExecutableCgiUpload); 
			HasButtons = true; 
		}
		public void SetErrorMessage(string mssg)
		{
			HasButtons = false; 
			// The sorted list is keyed by row name, so its key must match the row it fills, here
			// StatusBar.
			System.Collections.SortedList sView = new System.Collections.SortedList(); 
			// Replacing the row collection drops the checkbox rows, so after an error the form
			// shows only the message, with no buttons.
			Rows = new FormTableRowCollection();
			TextBoxRow errorMessage = new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			errorMessage.EditStyle = FormTableRowStyle.Required; 
			Rows.Add(errorMessage);
			sView.Add("StatusBar", mssg);
			SetFormProperties(sView); 
		}
		
		public void LoadForm(FrontPageSCIConfig Data )
		{
			try
			{
				System.Collections.SortedList sView = new System.Collections.SortedList(); 
				// These keys must equal the row names from OnInit for SetFormProperties to match
				// them.
				sView.Add("NoIndexServer", Data.NoIndexServer);
				sView.Add("RestrictWindowsAccountVisibility", Data.RestrictWindowsAccountVisibility);
				sView.Add("ListSystemDSNs", Data.ListSystemDSNs);
				sView.Add("NoExecutableCgiUpload", Data.NoExecutableCgiUpload);
				HasButtons = true; 
				SetFormProperties(sView); 
			}
			catch(System.Exception excp)
			{
				// On any failure the buttons are hidden before the exception is rethrown. The page
				// then shows the exception through SetErrorMessage.
				HasButtons = false; 
				throw excp;  
			}
		}
	}
}
