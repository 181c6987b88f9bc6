/*
 * Shows a prepared message in a single text row; LoadData stores the text under "messageData", the
 * row's name, so that row displays it.
 */
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.mail
{
	public class ImailUserOverviewForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextAreaRow messageRow = new TextAreaRow("messageData",_("MSGID_MAIL_23865D6C"));
			messageRow.AddStyle = FormTableRowStyle.NoFormat;
			// Encoding is off so the caller's markup renders as-is.
			messageRow.EncodeHtml = false;
			this.Rows.Add(messageRow);
		}

		public void LoadData(string reportData)
		{
  		Hashtable data = new Hashtable();
   		data.Add("messageData", reportData);
   		this.SetFormProperties(data);
  	}
	}
}
