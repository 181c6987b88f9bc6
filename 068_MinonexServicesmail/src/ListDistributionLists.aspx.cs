/*
 * Shows the organisation's distribution lists with an add link on the toolbar, filling the list
 * from DistributionListListData over the page's backend. Delete commands from the list are handled
 * here by calling the backend and then redirecting back to this page.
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
	
	public class ListDistributionLists : mailsvcOrgAdminPage {

		public override void RenderForm() 
		{
			Html html = new Html();
		
			DistributionListList list = new DistributionListList ();
			
			list.GlobalActions.Add (new ToolbarLink (_("MSGID_MAIL_36EC2D49"),
                "AddDistributionList.aspx"));

			list.Command += new CommandEventHandler (this.DistributionList_Action_Handler);
			list.DataSource = new DistributionListListData (VSCBackend);
			
			HelpId = "wvh_distribution_list";
			html+= list;
			
			SetHtml(html);
		}

		private void DistributionList_Action_Handler (object sender, CommandEventArgs e)
		{
			// Only the remove command is acted on; any other command from the list is ignored.
			if (e.CommandName != "remove")
				return;

			string rowKey = e.CommandArgument.ToString();
			// The command argument is the row key, which is the list name. A failed delete sets an
			// error message, but the redirect below runs in either case. Passing false lets the
			// current request finish instead of ending it at once.
			try 
			{
				//Call the function to remove the distribution list
				VSCBackend.DeleteDistributionList ((string) e.CommandArgument);
			}
			catch (Exception ex) 
			{
				string message = String.Format (_("MSGID_MAIL_308C08BA"), Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage (ex));
				SetErrorMessage (message);
			}

			//Reload Data
			Response.Redirect ("ListDistributionLists.aspx", false);
		}
	}
}
