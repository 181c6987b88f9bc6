/*
 * Sets up the resellers fliplist when it initializes: three status filters, a status column,
 * display-name and name link columns, an optional nickname column, service icons, and an actions
 * column. Every link column goes to overview.aspx with the reseller's shortname. Commands from the
 * actions column go to `ParentCommandHandler`, so the hosting page handles them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.CP.ispadmin.reseller
{
	public class ResellersList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit (EventArgs e)
		{
			ID = "resellers_list";
			Title = _("MSGID_16");
			
			// The Active filter gets two comparisons: no suspensions and `AdministrativeAccess`
			// equal to 1.
			Comparison optResellerActive = new Comparison ("SuspendCount", 0);
			Comparison optNonAdministrative = new Comparison ("AdministrativeAccess", (int)1);
			CompositeComparison optResellerSuspended = new CompositeComparison(new Comparison("SuspendCount", CompareType.Greater, (int)0),
																	  new Comparison("AdministrativeAccess", (int)0));
			// The disjunction flag makes Suspended match a reseller with any suspension, or one
			// whose `AdministrativeAccess` is 0.
			optResellerSuspended.disjunction = true;
			// The first filter has no comparisons, so it lists every reseller.
			Filters.Values = new Filter [] 
				{
					new Filter (this._("MSGID_276") /*All*/),
					new Filter (this._("MSGID_992") /*Active*/, optResellerActive, optNonAdministrative),
					new Filter (this._("MSGID_283") /*Suspended*/, optResellerSuspended)
				};

			// The status column reads the "servicesstatus" and "status" fields and takes its icons
			// from the path stored in login-level data.
			MultiStatusColumn statusColumn = new MultiStatusColumn (
				"servicesstatus" 
				,"status" 
				,_("MSGID_261")
				,Globals.LoginLevelData["IconPath"].ToString ()
				);
			statusColumn.StatusBothToolTip = _("MSGID_738");
			statusColumn.StatusOneFirstToolTip = _("MSGID_1022");
			statusColumn.StatusOneSecondToolTip = _("MSGID_314");
			statusColumn.StatusNoneToolTip = _("MSGID_498");
			AddColumn (statusColumn);

			HLinkColumn displayName = new HLinkColumn ("displayname", _("MSGID_1035"));
			// The link always uses shortname, whichever field the column displays.
			displayName.DataNavigateUrlField = "shortname";
			displayName.DataNavigateUrlFormatString = "overview.aspx?resellerName={0}";
			AddColumn (displayName, true, true, false);


			HLinkColumn name;
			// When short names exist, this column shows "name" and a separate nickname column
			// shows shortname; otherwise this column shows shortname, so no extra column is added.
			if (Globals.HasShortName) 
			{ 
				name  = new HLinkColumn ("name", _("MSGID_933"));
			} 
			else 
			{
				name  = new HLinkColumn ("shortname", _("MSGID_933"));
			}
			name.DataNavigateUrlField = "shortname";
			name.DataNavigateUrlFormatString = "overview.aspx?resellerName={0}";
			AddColumn (name, true, true, false);
			if (Globals.HasShortName) 
			{
				HLinkColumn nickName = new HLinkColumn ("shortname", _("MSGID_157AFE80"));
				nickName.DataNavigateUrlField = "shortname";
				nickName.DataNavigateUrlFormatString = "overview.aspx?resellerName={0}";
				AddColumn (nickName, true, true, false);
			}
			
			if (Globals.HasServices) 
			{
				IconsColumn icons = new IconsColumn ("serviceicons", _("MSGID_23"));
				AddColumn (icons);
			}
			ActionsColumn actionsColumn = new ActionsColumn ("shortname", _("MSGID_892"));
			actionsColumn.Actions += new ActionLink (ActionType.ViewUsage, "overview.aspx?resellerName={0}");
			actionsColumn.Actions += new Action (ActionType.Deviate);
			// Edit, Remove and the log-in message are added only for operations users; `ViewUsage`
			// and `Deviate` are always present.
			if (Globals.IsOperations) 
			{
				actionsColumn.Actions += new ActionLink (ActionType.Edit, "edit.aspx?resellerName={0}");
				actionsColumn.Actions += new Action (ActionType.Remove);
				actionsColumn.diveInMessage = this._("MSGID_218"); /*Log in*/
			}
			actionsColumn.Command += new CommandEventHandler (this.ParentCommandHandler);
			actionsColumn.ItemStyle.Width = new Unit (120, UnitType.Pixel);
			AddColumn (actionsColumn);
		}

	}
}
