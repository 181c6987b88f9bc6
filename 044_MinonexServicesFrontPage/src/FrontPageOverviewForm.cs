using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;
using System.Collections;
using Minonex.Lib.WVH;

namespace Minonex.Services.FrontPage {
	/// <summary>
	/// Form for FrontPage Server Extensions.
	/// </summary>
	public class FrontPageOverviewForm : FormTable {
		int FormStatus;

		public FrontPageOverviewForm() {
			FormStatus = 0;
		}

		public int GetFormStatus() {
			return FormStatus;
		}

		// Generate the form
		override protected void OnInit(EventArgs e) 
		{
			this.Rows.Add(new SubtitleRow(_("MSGID_WVH_3B1C9848") /* "Status" */));
			// Shown read-only; it holds either the localized "enabled" text or the exception
			// message from the extension check.
			TextBoxRow t = new TextBoxRow("Status", _("MSGID_WVH_3B96991D") /* "FPSE:" */);
			t.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(t);

			this.Rows.Add(new SubtitleRow(_("MSGID_WVH_1EC52057") /* "Global Settings" */));
			
			CheckBoxRow cbr = new CheckBoxRow("EnableAuthoring", _("MSGID_WVH_2D2CB2B4") /*"FrontPage authoring"*/, Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			cbr.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(cbr);

			CheckBoxRow cbr2 = new CheckBoxRow("RequireSSL", _("MSGID_WVH_2111B8E2") /*"Require SSL for Remote Administration"*/, Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			cbr2.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(cbr2);

			TextBoxRow trr = new EmailRow("MailReplyTo", _("MSGID_WVH_3E6D7ED") /*"Mail Contact Address"*/);
			trr.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(trr);

			// customized email id
			TextBoxRow ter = new EmailRow("MailSender", _("MSGID_WVH_2704E678") /*"Email Sender Address"*/);
			ter.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(ter);
			
			// customized SMPT host
			TextBoxRow tshr = new TextBoxRow("SMTPHost", _("MSGID_WVH_2B381CB") /*"SMTP Host"*/);
			tshr.EditStyle = FormTableRowStyle.ReadOnly;
			this.Rows.Add(tshr);

			FormStatus = 0;
			this.HasButtons = false;
		}

		// this is an error
		public void SetErrorMessage(string mssg) 
		{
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
		public void LoadForm(EDictionary md) 
		{
			//	load the form
			SortedList sl = new SortedList();

			// Status is added without a cast, so any object type is accepted.
			sl.Add("Status", md["Status"]);
			sl.Add("EnableAuthoring", (bool) md["EnableAuthoring"]);
			sl.Add("RequireSSL", (bool) md["RequireSSL"]);
			sl.Add("MailReplyTo", (string) md["MailReplyTo"]);
			sl.Add("MailSender", (string) md["MailSender"]);
			sl.Add("SMTPHost", (string) md["SMTPHost"]);
			// SAMAccountName is added with no matching row; a null entry is tolerated because
			// casting null to string succeeds.
			sl.Add("SAMAccountName", (string) md["SAMAccountName"]);

			FormStatus = 0;
			this.HasButtons = false;

			this.SetFormProperties(sl);
		}
	}
}
