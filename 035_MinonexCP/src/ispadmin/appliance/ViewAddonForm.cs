/*
 * Form holding a single localized ok button and no input rows.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;


namespace Minonex.CP.ispadmin.appliance
{
	public class ViewAddonForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			AddButton("ok", _("MSGID_874"), false);
		}
	}
}
