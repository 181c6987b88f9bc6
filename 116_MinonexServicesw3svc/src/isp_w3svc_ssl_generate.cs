/*
 * Collects certificate subject details and asks SCIBackend for a certificate request for the
 * default web site. Page_Load reads ServerFQDN from the registry on every request and, on the
 * first request only, prefills the form with it. On add, a valid form is mapped to a
 * W3SVCSSLCertificate, checked and sent. The request text and subject are then stored for later
 * pages before the redirect to ssl_generate.aspx.
 */
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.w3svc
{
  public class isp_w3svc_ssl_generate : W3SvcISPAdminPage
  {
    private string siteName;
    private ISPSSLForm m_SSLForm;
    private void Page_Load(object sender, System.EventArgs e)
    {
        siteName = Minonex.Lib.Backend.RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Minonex\WEBppliance", "ServerFQDN");

      if (!(Page.IsPostBack))
      {
        this.EnsureChildControls();
        
        m_SSLForm.LoadForm(siteName);
      }
    }
   
    private void Form_Action_Handler(object sender, CommandEventArgs e)
    {
      switch (e.CommandName)
      {
        case "cancel":
          {
            Response.Redirect ("ssl_view.aspx");
            break;
          }
        case "add":
          {
            // Returns without generating when validators fail, leaving the page to show their
            // messages.
            if(!Page.IsValid)
              return;

            try
            {
              GenerateSSLCertificate();
             
              //Send the response back to the user
              Context.Response.Redirect("ssl_generate.aspx");
            }
            catch(Exception exc)
            {
              string message = _("MSGID_WVH_8632A08") + exc.Message;
              SetErrorMessage(message);                
            }
            break;
          }
      }
    }

    private void GenerateSSLCertificate()
    {
        // Replaces the FQDN read in Page_Load; the request is always generated for site 1, Default
        // Web Site.
        siteName = "Default Web Site";

        W3SVCSSLCertificate siteInfo = m_SSLForm.mapToW3SVCSSLCertificate();
        // Only exactly two characters pass: US is accepted, while USA or U throws and the handler
        // shows the message.
        if (siteInfo.CountryCode.Length != 2)
          throw new Exception("Country code has to be exact 2 characters.");

        string strCertificate = SCIBackend.SSLGenerateRequest(siteInfo, "Default Web Site", 1);
        //Save all the data inserted by the ISP
        Globals.LoginLevelData["W3SVCSSLCertificateSubject"] = siteInfo;
        // The request text is stored both in login-level data and in session under
        // SSLCertificateText, and ShowRequest marks that a request is waiting to be displayed.
        Globals.LoginLevelData["W3SVCSSLCertificateText"] = strCertificate;
        Session["SSLCertificateText"] = strCertificate;
        m_SSLForm.DisplayCertificateText = true;
        Globals.LoginLevelData["ShowRequest"] = true;
    }

    public override void RenderForm()
    {
		this.SetDiveInToolbar(new ISPSSLSingularToolbar());
      Html objHtml = new Html();

      m_SSLForm = new ISPSSLForm();
      m_SSLForm.Title = _("MSGID_WVH_2507004C");
      Globals.PageNameValue = _("MSGID_WVH_2507004C");
      m_SSLForm.Mode = FormTable.FormTableMode.Add;

      HelpId = "iis_generate_ssl_requests";
      m_SSLForm.Command += new CommandEventHandler(Form_Action_Handler);

      objHtml += m_SSLForm;
      this.SetHtml(objHtml);
    }

    override protected void OnInit(System.EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.ID = "isp_w3svc_ssl_generate";
      this.Load += new System.EventHandler(this.Page_Load);
    }
  }
}
