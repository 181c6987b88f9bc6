/*
 * Shows the organisation's spam filters with an add link on the toolbar, filling the list from
 * SpamFilterListData over the page's backend. A remove command deletes the chosen filter and then
 * redirects back to reload the list.
 */
namespace Minonex.Services.mail 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.CP.Lib.Validation;
	using Minonex.Lib.Core;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;
	
	public class ListSpamFilters : mailsvcOrgAdminPage {

	public override void RenderForm() 
	{
		Html html = new Html();
		
		SpamFilterList list = new SpamFilterList ();
		
		list.GlobalActions.Add (new ToolbarLink (_("MSGID_MAIL_34AD15D0"), "AddSpamFilter.aspx"));

		list.Command += new CommandEventHandler (this.SpamFilterList_Action_Handler);
		list.DataSource = new SpamFilterListData (VSCBackend);
			
		HelpId = "wvh_list_spam_filter";
		html+= list;
		
		SetHtml(html);
	}
	
	private void SpamFilterList_Action_Handler (object sender, CommandEventArgs e)
	{
		// Commands other than remove are ignored.
		if (e.CommandName != "remove")
			return;

		string rowKey = e.CommandArgument.ToString();
		// The command argument is the filter address used as the row key. On failure an error
		// message is set, and the redirect that follows runs either way.
		try 
		{
			//Call the function to remove the spam filter
			VSCBackend.DeleteSpamFilter ((string) e.CommandArgument);
		}
		catch (Exception ex) 
		{
			string message = String.Format (_("MSGID_MAIL_11D126FD"), Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage (ex));
			SetErrorMessage (message);
		}

		//Reload Data
		Response.Redirect ("ListSpamFilters.aspx", false);
	}
	}
}
