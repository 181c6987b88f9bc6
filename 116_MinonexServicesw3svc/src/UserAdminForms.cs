/*
 * A form showing one "URL" text row under a subtitle; LoadData fills it from the given link, using
 * the row ID "URL" as the key.
 */
using System;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;

namespace Minonex.Services.w3svc
{
	public class UserAdminForms : FormTable
	{
		public UserAdminForms()
		{
		}
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_1AF1D734")));
			TextBoxRow	url_row = new TextBoxRow( "URL", _("MSGID_WVH_1D32CB84") );
			url_row.EditStyle = FormTableRowStyle.Leading;
			url_row.EncodeHtml = false;
			Rows.Add(url_row);
		}
		public void LoadData(string WebSiteLink)
		{
			System.Collections.Hashtable ht = new System.Collections.Hashtable();
			ht.Add("URL",WebSiteLink);
			SetFormProperties(ht);
		}
	}
}
