/*
 * Shows a localized error title as a subtitle, followed by a single login button and no input
 * fields.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.Exceptions;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.ispadmin.appliance
{
	public class ErrorPageForUser : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
		   
		    string title = _("MSGID_1B33F6EC");
		    Rows.Add(new SubtitleRow(title));
		    AddButton("login", _("MSGID_306D4CEA"), false);
			
		}
	}
}
