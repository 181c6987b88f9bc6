using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI.Fliplist;
using MinonexLib = Minonex.Lib;

namespace Minonex.CP.email_templates
{
    /// <summary>
    ///    Custom fliplist for e-mail templates
    /// </summary>
    internal class EmailTemplatesList : Fliplist
    {
        /// <summary>
        /// Both the action link and the name link open edit_template.aspx with the template ID from
        /// the "templateid" column, so that column must stay in the data source.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            ID = "emailtemplates";
            Title = _("MSGID_58");
            // All items are shown at once, without paging.
            ShowAlwaysAllItems = true;

            // First define action links at the start. We have changed hyperlink column to a action column
            ActionsColumn actions = new ActionsColumn("templateid", _("MSGID_892"));
            actions.Actions += new ActionLink(ActionType.Edit, "edit_template.aspx?templateid={0}");
            // Action commands are passed on to the parent page's handler.
            actions.Command += new CommandEventHandler(this.ParentCommandHandler);

            // override the default width
            actions.ItemStyle.Width = new Unit(120, UnitType.Pixel);
            AddColumn(actions);

            // Second add hyper link column as bound column
            HLinkColumn name = new HLinkColumn ("DisplayName", _("MSGID_1035"));
    		name.DataNavigateUrlField = "templateid";
            name.DataNavigateUrlFormatString = "edit_template.aspx?templateid={0}";
            // The name column is added as a hyperlink whose URL is filled from "templateid".
            AddColumn(name, true, false, false);
            
            // Third add the other columns
            AddColumn("description", _("MSGID_535"));
        }
    }
}
