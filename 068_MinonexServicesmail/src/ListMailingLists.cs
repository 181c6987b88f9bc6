/*
 * Lists the organization's mailing lists from MailingListListData, with a toolbar link to add one
 * and per-row actions. Only the "remove" command is acted on here: its argument, the list name,
 * goes to DeleteMailingList and the page then reloads.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI.I18N;
using I18N = Minonex.Lib.UI.I18N;
using Minonex.Lib.UI;

namespace Minonex.Services.mail
{
	public class ListMailingLists : mailsvcOrgAdminPage
	{
		#region Simple Form Methods
		public override void RenderForm()
		{
			Html html = new Html();

			MailingListList mailingListList = new MailingListList();
			mailingListList.GlobalActions.Add(new ToolbarLink(_("MSGID_MAIL_B866E0"), "AddMailingList.aspx"));
			mailingListList.Command += new CommandEventHandler(MailingList_Action_Handler);

            HelpId="wvh_Viewing_mailing_lists";

			mailingListList.DataSource = new MailingListListData(VSCBackend);

			html += mailingListList;

			SetHtml(html);
		}
		#endregion

		#region Event Handling

		private void MailingList_Action_Handler(object sender, CommandEventArgs e)
		{
			if(e.CommandName != "remove")
			{
				return;
			}

			string mailingListName = e.CommandArgument.ToString();

			try
			{
                // The command argument holds the row's MailingList value, the field the actions
                // column is keyed on.
                VSCBackend.DeleteMailingList((string)(e.CommandArgument));
			}
			catch (Exception ex)
			{
                
				string errorMessage = string.Format(_("MSGID_MAIL_25E60D8C"), I18N.Helper.GetLocalizedMessage(ex));
				SetErrorMessage(errorMessage);
			}

			// Runs after both success and failure, so the list is re-rendered from the backend
			// either way.
			Response.Redirect("ListMailingLists.aspx",false);
		}
		#endregion
	}
}
