/*
 * Defines a list view with one column of distribution-list names and an actions column keyed on
 * that name. Each row offers a view link and a delete action, and action commands are routed to
 * the list's ParentCommandHandler.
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
	
	public class DistributionListList : Fliplist 
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			//Set the title
			this.ID = "distrubutionlist";
			Title = _("MSGID_MAIL_31728953");

			// Every item is shown at once rather than split across pages.
			ShowAlwaysAllItems = true;  

			AddColumn ("DistributionList", _("MSGID_MAIL_D5905C4"), true, false, false);

			// Add an actionsColumn which is indexed on DistributionList
			ActionsColumn actions = new ActionsColumn ("DistributionList");
			
			// The {0} in the link is filled from the row's DistributionList key, so the member
			// page opens on the chosen list.
			actions.Actions += new ActionLink (ActionType.ViewJavaScript, 
				"ListDistributionListMembers.aspx?selectedDistributionList={0}");
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action (ActionType.DeleteJavaScript);

			actions.Command += new CommandEventHandler(this.ParentCommandHandler);
			AddColumn (actions);       
		}
	}
}
