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
	
	/// <summary>
	/// Defines a list view with one column of spam-filter addresses and an actions column keyed on
	/// the address. Its only action is delete, and its commands are routed to the list's
	/// ParentCommandHandler.
	/// </summary>
	public class SpamFilterList : Fliplist 
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			//Set the title
			this.ID = "spamfilterlist";
			Title = _("MSGID_MAIL_33A5855B");

			// Every item is shown at once rather than split across pages.
			ShowAlwaysAllItems = true;  

			AddColumn ("SpamFilter", _("MSGID_MAIL_BA4B2A9"), true, false, false);

			// Add an actionsColumn which is indexed on SpamFilter
			ActionsColumn actions = new ActionsColumn ("SpamFilter");
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action (ActionType.DeleteJavaScript);
			actions.Command += new CommandEventHandler(this.ParentCommandHandler);
			AddColumn (actions);       
		}
	}
}
