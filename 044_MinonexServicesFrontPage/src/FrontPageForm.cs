/*
 * A form with one required text area, messageData, that is not HTML-encoded; LoadData puts the
 * given string into it, as ViewFrontPage does with its login message.
 */
using System.Collections;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FrontPage
{
	public class FrontPageForm : FormTable
	{
		protected override void OnInit(System.EventArgs e) 
		{
			TextAreaRow message = new TextAreaRow("messageData", _("MSGID_WVH_8BC1B02"));
			message.AddStyle = FormTableRowStyle.Required;
			message.EncodeHtml = false;
			this.Rows.Add(message);
		}

		public void LoadData(string user)
		{
			Hashtable data = new Hashtable();
			data.Add("messageData", user);
			this.SetFormProperties(data);
		}
	}
}
