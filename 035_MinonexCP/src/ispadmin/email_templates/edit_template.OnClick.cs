using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.email_templates
{
    public partial class edit_template
    {
        /// <summary>Save stores the edited sender, subject and text of the template with the engine; both buttons go back to the list.</summary>
        private void OnClick(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "save")
            {
                if (!Page.IsValid)
                    return;
                try
                {
                    Hashtable data = m_template.GetData();
                    ProvEngine.SetEmailTemplateData(templateID, (string)data["fromAddress"], (string)data["subject"], (string)data["data"]);
                }
                catch (Exception ex)
                {
                    SetErrorMessage(_("The e-mail template could not be saved."), ex);
                    return;
                }
            }
            Response.Redirect("list_templates.aspx");
        }
    }
}
