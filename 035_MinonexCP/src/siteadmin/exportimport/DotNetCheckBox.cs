/*
 * A checkbox control that, during prerender, adds a page startup script. The script defines a
 * JavaScript ShowWarning function that shows a warning alert when the checkbox element passed to
 * it is checked.
 */
using System;
using System.Web;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin.exportimport
{
    public class DotNetCheckBox : System.Web.UI.WebControls.CheckBox
    {

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The fixed key means the script is registered once per page, so several of these
            // checkboxes on one page still emit only one copy.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("check_all_script"))
            {
                string script = "<script language=\"JavaScript\">\n" +
                                  "function ShowWarning(checkbox_id) {\n" +
                                  "   if (checkbox_id.checked == true)\n" +
                                  "   alert('WARNING:Urchin and Webalizer reports may not be displayed properly if log archiving is enabled.');\n" +
                                  "   }\n" +
                                  "</script>\n";
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "check_all_script", script);
            }

        }
    }
}
