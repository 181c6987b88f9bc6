/*
 * Edits one subdomain that was chosen earlier and stored in session under selectedSubDomain.
 * RenderForm fetches that record through VSCBackend into info and builds a SubDomainInfoForm
 * titled with its name. On the first request, Page_Load fills the form from info. Saving reads the
 * form back, restores MetaIndex from session, and sends the record to EditSubDomain before
 * returning to list_subdomain.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.WVH.ServiceFrontendPlugin;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.w3svc
{
  public class edit_subdomain : W3svcOrgAdminPage
  {
    private SubDomainInfoForm m_editsubdomain;
    private SubDomainInfo info;
    private void Page_Load(object sender, System.EventArgs e)
    {
      if (Page.IsPostBack == false)
      {
        // Builds child controls before the form is filled; LoadForm only runs when that step left
        // m_editsubdomain set.
        this.EnsureChildControls();

        if(m_editsubdomain != null)
        {
          m_editsubdomain.LoadForm(info);
        }
      }
    }
    public override void RenderForm()
    {
      string message;
      try
      {
        GetSubDomainInfo();
      }
      catch (System.Exception ex)
      {
        message = _("MSGID_WVH_1DAA784D") + ex.Message;
        SetErrorMessage(message);
      }
      Html html = new Html();
      m_editsubdomain = new SubDomainInfoForm(SiteName);
      m_editsubdomain.Title = string.Format(_("MSGID_WVH_306F29C0"),info.Name);
      m_editsubdomain.Mode = FormTable.FormTableMode.Edit;
      this.HelpId = "iis_edit_subdomain";
      m_editsubdomain.Command += new CommandEventHandler(Form_Action_Handler);
      html +=m_editsubdomain;
      this.SetHtml(html);
    }

    private void Form_Action_Handler(object sender, CommandEventArgs e)
    {
      switch (e.CommandName)
      {
        case "cancel":
          {
            Response.Redirect("list_subdomain.aspx");
            break;
          }
        case "save":
          {
            string message;
            try
            {
              if (Page.IsValid)
              {
                EditSubDomain();
                // Passing false ends the request without a thread abort, so the redirect is not
                // caught by the handler below.
                Response.Redirect("list_subdomain.aspx", false);
              }
            }
            catch (System.Exception ex)
            {
              message = _("MSGID_WVH_3D68B99") + ex.Message;
              SetErrorMessage(message);
            }
            break;
          }
      }
    }
    private void GetSubDomainInfo()
    {
      string metaid = (string) Session["selectedSubDomain"];
      EDictionary edict = VSCBackend.GetSubDomainInfo(metaid);
      this.info = (SubDomainInfo)EDictionary.EDictionary2Class(edict, new SubDomainInfo());
    }

    private void EditSubDomain()
    {
      try
      {
        SubDomainInfo record = m_editsubdomain.GetData();
        // MetaIndex is overwritten with the session value so the edit targets the subdomain that
        // was loaded.
        record.MetaIndex = (string) Session["selectedSubDomain"];
        EDictionary edict = EDictionary.Class2EDictionary(record);
        VSCBackend.EditSubDomain(edict);
      }
      catch (Exception ex)
      {
        // Failures are rethrown with a prefixed message, and Form_Action_Handler then adds its own
        // prefix before showing it.
        throw new Exception(_("MSGID_WVH_45622F") + ex.Message);
      }
    }

    #region Component Initialization
    override protected void OnInit(System.EventArgs e)
    {
      // Load is wired before base.OnInit runs.
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }
}
