/*
 * Overview counterpart of the ISP configure form: it shows the same four FrontPage checkboxes
 * under its own subtitle, each marked required in edit style. Buttons are hidden when the form is
 * in View mode, so Mode must be set before OnInit runs for that check to take effect. LoadForm
 * fills the rows from a FrontPageSCIConfig, and SetErrorMessage replaces them all with a single
 * status row.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using System.Collections;


namespace Minonex.Services.FrontPage
{
	public class FrontPageISPOverviewForm : FormTable
	{
		

		public FrontPageISPOverviewForm()
		{
		}
		protected override void OnInit(System.EventArgs e) 
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_1EC52057")));

			Minonex.Lib.UI.FormTable.CheckBoxRow FPNoIndexServer = new Minonex.Lib.UI.FormTable.CheckBoxRow("NoIndexServer", _("MSGID_WVH_2A53F02A"), Globals.LoginLevelData["IconPath"].ToString());
			FPNoIndexServer.EditStyle = FormTableRowStyle.Required;
			Rows.Add(FPNoIndexServer); 

			Minonex.Lib.UI.FormTable.CheckBoxRow FPRestrictWindowsAccountVisibility = new Minonex.Lib.UI.FormTable.CheckBoxRow("RestrictWindowsAccountVisibility", _("MSGID_WVH_6D3A076"), Globals.LoginLevelData["IconPath"].ToString());
			FPRestrictWindowsAccountVisibility.EditStyle = FormTableRowStyle.Required;
			Rows.Add(FPRestrictWindowsAccountVisibility); 

			Minonex.Lib.UI.FormTable.CheckBoxRow FPListSystemDSNs = new Minonex.Lib.UI.FormTable.CheckBoxRow("ListSystemDSNs", _("MSGID_WVH_4886D8C"), Globals.LoginLevelData["IconPath"].ToString());
			FPListSystemDSNs.EditStyle = FormTableRowStyle.Required;
			Rows.Add(FPListSystemDSNs);

			Minonex.Lib.UI.FormTable.CheckBoxRow FPNoExecutableCgiUpload = new Minonex.Lib.UI.FormTable.CheckBoxRow("NoExecutableCgiUpload", _("MSGID_WVH_32942D81"), Globals.LoginLevelData["IconPath"].ToString());
			FPNoExecutableCgiUpload.EditStyle = FormTableRowStyle.Required;
			Rows.Add(FPNoExecutableCgiUpload); 
			// Mode is read only here, so changing it after initialization leaves HasButtons as it
			// was.
			if(Mode == FormTableMode.View)
			{
				HasButtons = false;
			}
		}
		public void SetErrorMessage(string mssg)
		{
			HasButtons = false; 
			System.Collections.SortedList sView = new System.Collections.SortedList(); 
			// A new row collection discards the checkboxes and leaves only the StatusBar row,
			// whose value comes from the sorted list below.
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
				sView.Add("NoIndexServer", Data.NoIndexServer);
				sView.Add("RestrictWindowsAccountVisibility", Data.RestrictWindowsAccountVisibility);
				sView.Add("ListSystemDSNs", Data.ListSystemDSNs);
				sView.Add("NoExecutableCgiUpload", Data.NoExecutableCgiUpload);
				// Unlike the configure form, this does not set HasButtons on success, so the
				// choice made in OnInit stands.
				SetFormProperties(sView); 
			}
			catch(System.Exception excp)
			{
				// Hides the buttons before rethrowing, so a failed load shows no actions.
				HasButtons = false; 
				throw excp;  
			}
		}
	}

}
