/*
 * Builds the global search results list, whose rows come from SearchListDataSource. It sets a
 * fixed control ID and title and adds type filters: all results, resellers, sites, and servers
 * only when hosting servers are supported. The columns are a name link, type, description and an
 * actions column. The links read the prebuilt urlname and editurlname fields, and command events
 * go up to the parent handler.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.CoreLib;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Fliplist;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.Web;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.UI;

namespace Minonex.CP.common.widgets.globalsearch
{
    public class SearchFlipList : Fliplist
    {
        protected override void OnInit(EventArgs e)
        {
            this.ID = "globalsearch_list";
            Title = _("MSGID_14");
            // The first filter has no comparisons, so selecting it applies no type restriction.
            Filters.Values =
                new[]
                    {
                        new Filter(_("MSGID_276"), new Comparison[] {}),
                        new Filter(_("MSGID_16"), new[] {new Comparison("Type", "Reseller")}),
                        new Filter(_("MSGID_33"), new[] {new Comparison("Type", "Site")})
                    };
            if (Globals._SupportsHostingServers())
                Filters.Add(new Filter(_("MSGID_759"), new[] {new Comparison("Type", "Server")}));

            HLinkColumn viewColumn = new HLinkColumn("name", _("MSGID_1035"));
            // Encoding is off and the format is just "{0}" because urlname already holds a full
            // path with its query values encoded by the data source.
            viewColumn.EncodeUrl = false;
            viewColumn.DataNavigateUrlField = "urlname";
            viewColumn.DataNavigateUrlFormatString = "{0}";
            AddColumn(viewColumn,
                      true,
                      false,
                      false);

            AddColumn ("type", _("MSGID_172"), true, false, false);
            AddColumn ("description", _("MSGID_535"));

            ActionsColumn actionsColumn = new ActionsColumn("urlname", _("MSGID_892"));
            // Every row gets the Domains action, and it targets the row's urlname.
            actionsColumn.Actions += new ActionLink(ActionType.Domains, "{0}");
            if (Globals.IsOperations)
            {
                // The Edit action is added only for operations users, and it reads editurlname
                // instead of the column's urlname field.
                ActionLink editAction = new ActionLink(ActionType.Edit, "{0}");
                editAction.DataField = "editurlname";

                actionsColumn.Actions += editAction;
            }
            actionsColumn.Command += ParentCommandHandler;
            // The column is fixed at 120 pixels wide.
            actionsColumn.ItemStyle.Width = new Unit(120, UnitType.Pixel);
            actionsColumn.EncodeUrl = false;
            AddColumn(actionsColumn);
        }
    }
}
