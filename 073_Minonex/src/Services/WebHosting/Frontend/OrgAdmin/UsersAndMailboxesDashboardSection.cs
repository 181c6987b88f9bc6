/*
 * Builds the users-and-mailboxes section of the dashboard on top of DashboardSection. OnInit sets
 * the title row. CreateLeftPanel lays out a two-column table whose rows carry keys such as
 * "users", and PrepareDataForLeftPanel later fills those rows by key through TwoColRow.SetValues,
 * so the keys in both methods must match. The center panel is a titled table with no rows, and the
 * right panel lists command rows by name.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Controls;
using Minonex.WVH;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    internal class UsersAndMailboxesDashboardSection : DashboardSection
    {
        /// <summary>
        /// Kept as a field so the table built in CreateLeftPanel stays reachable after that method
        /// returns.
        /// </summary>
        private SectionTable _leftTable;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Title = _("MSGID_WVH_28CF1C69");
            TitleRow.Description = _("MSGID_WVH_27804CEE");
            TitleRow.ImageUrl = "site-user-mail.gif";

            IgniteCategories = new string[] { "mail" };
        }

        protected override void CreateLeftPanel(TableCell parentCell, Panel parentPanel)
        {
            _leftTable = new SectionTable();
            parentPanel.Controls.Add(_leftTable);
            _leftTable.Title = _("MSGID_WVH_27EBDE47");

            _leftTable.ColumnCount = 2;
            // The second argument of each row is the key that PrepareDataForLeftPanel uses in its
            // values dictionary to set that row's right-hand text.
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_17690F8E"), "users"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_2EF2408D"), "diskUsed"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_153005C"), "mailsInQueue"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_D9EDF29"), "mailQueueSize"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_3446A3C5"), "aliases"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_D30F9C4"), "responders"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_1A6EFD65"), "mailingLists"));
        }

        protected override void PrepareDataForLeftPanel(TableCell parentCell, Panel parentPanel)
        {
            VirtualServiceInfo webhosting = ServiceAccess.GetVirtualServiceInfo("WebHosting");
            // Reads the WebHosting virtual service configuration through a typed mapper to get the
            // current and maximum user counts.
            WebHostingConfig config = (WebHostingConfig)webhosting.VirtualService.config.GetMapper(typeof(WebHostingConfig));

            IDictionary values = new Hashtable();
            // Shows usage against the limit: 12 current users with MaxUsers 50 gives "12/50".
            values["users"] = string.Format("{0}/{1}", config.CurrentUsersCount, config.MaxUsers);
            values["diskUsed"] = "85 MB";
            values["mailsInQueue"] = "37";
            values["mailQueueSize"] = "157 MB";
            values["aliases"] = "30";         
            values["responders"] = "5";
            values["mailingLists"] = "7";

            // Values are matched to rows by key under parentPanel, so a key missing from the
            // dictionary leaves its row unset.
            TwoColRow.SetValues(parentPanel, values);
        }

        protected override void CreateCenterPanel(TableCell parentCell, Panel parentPanel)
        {
            SectionTable table = new SectionTable();
            parentPanel.Controls.Add(table);
            table.Title = _("MSGID_WVH_694C335");
        }

        protected override void CreateRightPanel(TableCell parentCell, Panel parentPanel)
        {
            SectionTable table = new SectionTable();
            parentPanel.Controls.Add(table);
            table.Title = _("MSGID_WVH_1299DA31");

            table.Rows.Add(new CommandRow("list_users"));
            table.Rows.Add(new CommandRow("add_user"));
            table.Rows.Add(new CommandRow("import_users"));
            table.Rows.Add(new CommandRow("notify_users"));
            table.Rows.Add(new CommandRow("list_user_templates"));
            table.Rows.Add(new CommandRow("email_templates"));
        }

    }
}
