/*
 * Confirmation form with a title, a message line, and "yes"/"no" buttons whose command names
 * removemsg's handler switches on.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin.users
{
	#region removemsgForm

	public class removemsgForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_96");

			Rows.Add(new SubtitleRow(_("MSGID_735")));

			AddButton("yes", _("MSGID_650"), true);
			AddButton("no", _("MSGID_284"), false);
		}
	}
	#endregion
}
