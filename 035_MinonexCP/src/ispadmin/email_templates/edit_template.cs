/*
 * Shows one stored email template for editing and lists the values that its template type can use.
 * ReadQueryString runs during OnInit and keeps the template ID in LoginLevelData, so later
 * requests can leave it out of the URL. On the first load, OnLoad fetches the template and records
 * its name. It then forces the child controls to be built, so the form exists before the
 * template's sender, subject and body are loaded into it. RenderForm chooses a title and a values
 * table from the template name; names it does not know get no title and the None type.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;

using Minonex.CP.email_templates;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.email_templates
{
    public partial class edit_template : ISPAdminPage
    {
        /// <summary>
        /// Parsed from the query string, or from the value an earlier request kept in
        /// LoginLevelData.
        /// </summary>
        int templateID;
        private EditTemplateForm2 m_template;
        /// <summary>
        /// Filled in OnLoad only on the first load; otherwise it keeps the empty string and
        /// RenderForm takes the default case.
        /// </summary>
        private String template_name = "";

        #region Overrides
        protected override void OnInit(EventArgs e)
        {
            // Runs before base.OnInit so templateID is already set when the base initialisation
            // runs.
            ReadQueryString();
            base.OnInit(e);
        }

        protected virtual void ReadQueryString()
        {
            if (Request.QueryString["templateid"] != null)
            {
                Globals.LoginLevelData["templateid"] = Request.QueryString["templateid"];
            }
            // If neither this request nor an earlier one supplied an ID, the stored value is null
            // and Int32.Parse throws; a non-numeric value throws FormatException.
            templateID = Int32.Parse(Globals.LoginLevelData["templateid"] as string);
        }


        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LocalLog.Log("Editing Email Template");
                SearchObject s = new SearchObject();
                // Filters by the template ID; the code expects at least one match, since
                // entries[0] is read without a check.
                s.AddComparison("EmailTemplateID", templateID.ToString());
                EmailTemplateList l = ProvEngine.GetEmailTemplates(s);

                // Set before EnsureChildControls so the switch in RenderForm sees the real name.
                template_name = l.entries[0].Name;

                // m_template is created only in RenderForm, so the controls must be built before
                // LoadData is called on it.
                this.EnsureChildControls();
                m_template.LoadData(l.entries[0].FromAddress, 
					                l.entries[0].Subject, 
                                    l.entries[0].Data);

                // Save the Email Template Name for the banner to display.
                Globals.LoginLevelData["EmailTemplateName"] = String.Format(_("MSGID_696"), _(l.entries[0].DisplayName), _("MSGID_2112"));
            }

            base.OnLoad(e);
        }

        public override void RenderForm()
        {
            Minonex.Lib.UI.Html output = new Minonex.Lib.UI.Html();
            m_template = new EditTemplateForm2();

            m_template.Mode = FormTableMode.Edit;
            // Commands from the form are handled by OnClick.
            m_template.Command += new CommandEventHandler(OnClick);          
            // Placeholder title; the switch below replaces it for each known template name.
            m_template.Title = " ";
            HelpId = "changing_email_templates";
            output += m_template;
            output += HtmlUtil.Br();


            Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.None;
            switch (template_name)
            {
                case "add_reseller":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Add_Reseller_Template;
                    m_template.Title = _("MSGID_456");
                    break;
                case "add_org":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Add_Organization_Template;
                    m_template.Title = _("MSGID_115");
                    break;
                case "delete_reseller":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Delete_Reseller_Template;
                    m_template.Title = _("MSGID_396");
                    break;
                case "delete_org":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Delete_Organization_Template;
                    m_template.Title = _("MSGID_128");
                    break;
                case "password_communication":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Password_Communication_Template;
                    m_template.Title = _("MSGID_3B33E0BF");
                    break;
                case "password_retrieval_threshold_reached":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Password_Retrieval_Threshold_Template;
                    m_template.Title = _("MSGID_153EEC80");
                    break;
                case "site_password_communication":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Site_Password_Communication_Template;
                    m_template.Title = _("MSGID_1A6F749A");
                    break;
                case "site_password_retrieval_threshold_reached":
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.Site_Password_Retrieval_Threshold_Template;
                    m_template.Title = _("MSGID_15148C74");
                    break;
                default:
                    tempType = Minonex.CP.email_templates.EmailTemplateHelper.EmailTemplateType.None;
                    break;
            }
            // Stores the chosen title for the banner; on the first load OnLoad writes this key
            // again after EnsureChildControls, so OnLoad's text is the one kept then.
            Globals.LoginLevelData["EmailTemplateName"] = string.Format(_(m_template.Title));

            // Appends the table of values for tempType below the form.
            output += Minonex.CP.email_templates.EmailTemplateHelper.INSTANCE.GetValuesTable(tempType);
            SetHtml(output);
        }

        #endregion

    }
}
