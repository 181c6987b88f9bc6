using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.FrontPage {
	/// <summary>
	/// Form for FrontPage Server Extensions.
	/// </summary>
	public class FrontPageConfigureForm : FormTable {
		/// <summary>
		/// 0 means the form shows data, and -1 means it shows only an error.
		/// </summary>
		int FormStatus;

		public FrontPageConfigureForm() {
			FormStatus = 0;
		}

		public int GetFormStatus() {
			return FormStatus;
		}

		// Generate the form
		override protected void OnInit(EventArgs e) 
		{
			this.Rows.Add(new SubtitleRow(_("MSGID_WVH_D4930A6") /*"Global Settings"*/));
			// Row IDs must equal the keys that LoadForm passes to SetFormProperties.
			CheckBoxRow cbr = new CheckBoxRow("EnableAuthoring", _("MSGID_WVH_2D2CB2B4") /*"FrontPage authoring"*/, Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			this.Rows.Add(cbr);

			CheckBoxRow cbr2 = new CheckBoxRow("RequireSSL", _("MSGID_WVH_2111B8E2") /*"Require SSL for Remote Administration"*/, Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			this.Rows.Add(cbr2);

			TextBoxRow trr = new EmailRow("MailReplyTo", _("MSGID_WVH_3E6D7ED") /*"Mail Contact Address"*/);
			this.Rows.Add(trr);

			// customized email id
			TextBoxRow ter = new EmailRow("MailSender", _("MSGID_WVH_2704E678") /*"Email Sender Address"*/);
			this.Rows.Add(ter);
			
			// customized SMPT host
			TextBoxRow tshr = new SMTPEmailrow("SMTPHost", _("MSGID_WVH_2B381CB") /*"SMTP Host"*/);
			this.Rows.Add(tshr);

			FormStatus = 0;
			this.HasButtons = true;
		}

		// this is an error
		public void SetErrorMessage(string mssg) 
		{
			// Buttons are hidden and all rows are replaced by one read-only status row, so nothing
			// can be submitted.
			FormStatus = -1;
			this.HasButtons = false;

			// show the error message.
			this.Rows = new FormTableRowCollection();

			TextBoxRow tbr = new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			tbr.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(tbr);

			// Now set the form properties
			SortedList sl = new SortedList();
			sl.Add("StatusBar", mssg);
			this.SetFormProperties(sl);
		}

		// set the data
		public void LoadForm(Minonex.Lib.WVH.EDictionary md) 
		{
			//	load the form
			SortedList sl = new SortedList();

			// The cast throws if a key is missing or the value has another type; (bool) on a null
			// value also throws.
			sl.Add("EnableAuthoring", (bool) md["EnableAuthoring"]);
			sl.Add("RequireSSL", (bool) md["RequireSSL"]);
			sl.Add("MailReplyTo", (string) md["MailReplyTo"]);
			sl.Add("MailSender", (string) md["MailSender"]);
			sl.Add("SMTPHost", (string) md["SMTPHost"]);

			FormStatus = 0;
			this.HasButtons = true;

			this.SetFormProperties(sl);
		}
	}
}
