/*
 * Edit form for an e-mail template with a required sender address, a required subject and a
 * free-text body. LoadData pushes the three values into the rows built in OnInit, and GetData
 * reads them back, both keyed by the row names "fromAddress", "subject" and "data".
 */
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.email_templates
{
	public class EditTemplateForm2 : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			EmailRow emailRow = new EmailRow("fromAddress", _("MSGID_3801B606"), FormTableFlags.Required);
			emailRow.InputWidth = System.Web.UI.WebControls.Unit.Point(150);
			Rows.Add(emailRow);

			TextBoxRow subjectRow = new TextBoxRow("subject", _("MSGID_4B25662"), FormTableFlags.Required);
			subjectRow.InputWidth = System.Web.UI.WebControls.Unit.Point(150);
			Rows.Add(subjectRow);

			TextAreaRow messageRow = new TextAreaRow("data", _("MSGID_510"));
			messageRow.Rows = 12;
            messageRow.TextWidth = 80;
			Rows.Add(messageRow);
		}

		public void LoadData(string fromAddress, string subject, string emailData)
		{
			Hashtable emailProps = new Hashtable();
			
			emailProps.Add("fromAddress", fromAddress);
			emailProps.Add("subject", subject);
			emailProps.Add("data", emailData);
			// The keys must match the row names given in OnInit for the values to reach their
			// fields.
			SetFormProperties(emailProps);
		}

		public Hashtable GetData()
		{
			Hashtable emailProps = new Hashtable();
			Hashtable formProps = (Hashtable)GetFormProperties();
			emailProps["fromAddress"] = formProps["fromAddress"];
			emailProps["subject"] = formProps["subject"];
			emailProps["data"] = formProps["data"];
			return emailProps;
		}
  
	}
}
