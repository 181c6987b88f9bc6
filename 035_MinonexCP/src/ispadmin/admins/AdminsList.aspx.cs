/*
 * Defines the admin list grid: it sets the list's ID and title, adds role filters when admin roles
 * are in use, then adds columns for status, two name links, role and actions. Both name links and
 * the actions column insert UserName into their URLs. The Edit action is offered only to
 * operations logins, and commands from the actions column are passed to ParentCommandHandler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib;

using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.admins {
        public class AdminsList : Minonex.Lib.UI.Fliplist.Fliplist {
                protected override void OnInit(EventArgs e) {
                        this.ID = "admins";
                        this.Title = _("MSGID_54");
			// Role filters are built only when roles exist. The first filter has no comparison;
			// each of the others matches Role against one AdminRole value.
			if (Globals.HasAdminRoles)
			{
                        	Filters.Values = new Filter[]{
							new Filter(_("MSGID_276")),
							new Filter(_("MSGID_1074"),new Comparison("Role",AdminRole.FULL_ADMIN)),
							new Filter(_("MSGID_592"),new Comparison("Role",AdminRole.BILLING_ADMIN)),
							new Filter(_("MSGID_1112"),new Comparison("Role",AdminRole.SUPPORT_ADMIN))
							};
			}

			// The status column reads the "enabled" field and takes its icon path from
			// LoginLevelData["IconPath"], so that entry must be set before the list initialises.
			StatusColumn statusCol = new StatusColumn("enabled", _("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString() ); 
			statusCol.StatusOnToolTip = _("MSGID_992");
			statusCol.StatusOffToolTip = _("MSGID_283");
			AddColumn(statusCol);


                        HLinkColumn fnameColumn = new HLinkColumn( "FullName", _("MSGID_1035"));
                        // UserName fills {0} in the format string, so a row for user "jdoe" links
                        // to overview.aspx?AdminName=jdoe.
                        fnameColumn.DataNavigateUrlField = "UserName";
                        fnameColumn.DataNavigateUrlFormatString ="overview.aspx?AdminName={0}";
                        AddColumn(fnameColumn, true, true, false);

                        HLinkColumn adminNameColumn= new HLinkColumn("UserName", _("MSGID_179"));
                        adminNameColumn.DataNavigateUrlField = "UserName";
                        adminNameColumn.DataNavigateUrlFormatString = "overview.aspx?AdminName={0}";
                        AddColumn(adminNameColumn, true, true, false);

			// The role column is added under the same HasAdminRoles check as the filters, so it
			// appears only when role filtering is offered.
			if (Globals.HasAdminRoles)
			{
                        	AddColumn("AdminRole", _("MSGID_379"), false, false, false);
			}
                        ActionsColumn adminsActions= new ActionsColumn("UserName", _("MSGID_892"));
						IProvEngineConn provEngine= ConnectionManager.CurrentProvEngine(); 
                        adminsActions.Actions += new ActionLink(ActionType.View, "overview.aspx?AdminName={0}");
                        // The View link is always added, but Edit is added only when the current
                        // provisioning login reports IsOperations.
                        if (provEngine.Login.IsOperations) {
                                adminsActions.Actions += new ActionLink(ActionType.Edit, "edit.aspx?AdminName={0}");
                        } 
                        adminsActions.Command += new CommandEventHandler(this.ParentCommandHandler);
                        adminsActions.ItemStyle.Width = new Unit(120, UnitType.Pixel);
                        AddColumn(adminsActions);

                }
        }
}
