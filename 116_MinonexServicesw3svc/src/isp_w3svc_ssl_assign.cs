/*
 * Lets an ISP admin pick one installed certificate and assign it to the default web site.
 * RenderForm loads the certificates from SCIBackend, reverses their order, and shows them through
 * ISPSSLRecordListData, whose KeyId column holds each row's list position rather than the
 * certificate's key. Row commands send that position back, and Form_Action_Handler looks it up
 * again in AllCerts, either to show the certificate on ssl_view.aspx or to assign it. Assigning
 * also writes the server IP and port 443 into the site's IIS SecureBindings.
 */
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin;
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Microsoft.Win32;
using System.DirectoryServices;

namespace Minonex.Services.w3svc
{
  public class isp_w3svc_ssl_assign : W3SvcISPAdminPage
  {
    

    private ISPAssignSSLForm m_SSLForm;
    /// <summary>
    /// Refilled by RenderForm on each request; positions sent back by the list only match if the
    /// backend returns certificates in the same order every time.
    /// </summary>
    private ArrayList AllCerts;
    private void Page_Load(object sender, System.EventArgs e)
    {
      if(!Page.IsPostBack)
      {
        this.EnsureChildControls();
      }
    }

    private W3SVCSSLCertificate GetCertificateProperties(int index)
    {
      W3SVCSSLCertificate temp = new W3SVCSSLCertificate();

      #region Retrieve selected certificate
      // Indexes the list built in RenderForm; an index past its end throws
      // ArgumentOutOfRangeException.
      temp = (W3SVCSSLCertificate) AllCerts[index];
      #endregion
      return temp;
    }

    private void Form_Action_Handler(object sender, CommandEventArgs e)
    {
      switch (e.CommandName)
      {
              
        case "overview":
          {
            ISPSSLViewForm viewForm = new ISPSSLViewForm();
            viewForm.CertProps = GetCertificateProperties(Convert.ToInt32(e.CommandArgument));
            // The certificate is handed to ssl_view.aspx through session key view, and that page
            // is opened with fromassign=1 in its query string.
            Context.Session["view"] = viewForm.CertProps;
            Response.Redirect("ssl_view.aspx?fromassign=1");
           
            break;
          }
        case "add":
          {
            try
            {
              int selectedIndex = Convert.ToInt32(e.CommandArgument);
              AssignCertificate(selectedIndex );
            }
            catch (Exception ex)
            {
              string message = _("MSGID_WVH_E42C8D4" +  ex.Message);
              Response.Redirect("ssl_view.aspx");
              
            }
            // Success and failure both end on ssl_view.aspx.
            Response.Redirect("ssl_view.aspx");
            break;
          }
        case "cancel":
            Response.Redirect("ssl_view.aspx");
          break;
      }
    }

    private void AssignCertificate(int index)
    {
      W3SVCSSLCertificate temp = ((W3SVCSSLCertificate)AllCerts[index]);
      // Passes the chosen certificate's KeyId, together with 1 and Default Web Site, to
      // SSLAssignCertificateToSite before the bindings are written.
      SCIBackend.SSLAssignCertificateToSite(temp.KeyId, 1, "Default Web Site");

      //Get the IP Address from the registry
      RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance");
      String IP = Key.GetValue("ServerIP").ToString();

      //Enable SSL for the site
      DirectoryEntry oDirEntryIIS7;
      oDirEntryIIS7 = new DirectoryEntry ("IIS://localhost/w3svc/1");
      string Temp = IP + ":443:";
      oDirEntryIIS7.Properties["SecureBindings"].Value = Temp;
      // Nothing reaches the metabase until CommitChanges runs.
      oDirEntryIIS7.CommitChanges ();
      oDirEntryIIS7.Close (); 

    }
    public override void RenderForm()
    {
        ISPSSLSingularToolbar toolbar = new ISPSSLSingularToolbar();
        Html objHtml = new Html();
      
      m_SSLForm = new ISPAssignSSLForm();
      m_SSLForm.Title = _("MSGID_WVH_AD05B39");
      Globals.PageNameValue = _("MSGID_WVH_AD05B39");
        
        try
        {
           AllCerts = SCIBackend.SSLEnumerateCertificateForSite();
           // The reversal fixes the order in which rows are shown and the meaning of every index
           // the list posts back.
           AllCerts.Reverse();
        }          
        catch
        {
            // With AllCerts null, ItemCount reports zero rows.
            AllCerts = null; ;
        }

        try
        {
          W3SVCSSLCertificate sSLCertificate = SCIBackend.SSLGetSiteCertInfo("Default Web Site", 1); 
          // The default-installed flag is cleared when the site certificate's issuer is not
          // Default Web Site or when the lookup throws; otherwise the toolbar keeps its own
          // default.
          if(!sSLCertificate.Issuer.Equals("Default Web Site"))
          {
            toolbar.defaultInstalled = false;
          }
        }
        catch
        {
          toolbar.defaultInstalled = false;
        }
        


      HelpId = "iis_save_ssl_certificate";
      
      m_SSLForm.DataSource = new ISPSSLRecordListData(AllCerts);
      m_SSLForm.Command += new CommandEventHandler(Form_Action_Handler);
       
      objHtml += m_SSLForm;
       
      this.SetDiveInToolbar(toolbar);
      this.SetHtml(objHtml);
      
    }

    
    override protected void OnInit(EventArgs e)
    {
      InitializeComponent();
      base.OnInit(e);
    }
    private void InitializeComponent()
    {
      this.ID = "isp_w3svc_ssl_save";
      this.Load += new EventHandler(this.Page_Load);
    }
  }

    public class ISPSSLRecordListData : Minonex.Lib.DataSource
    {
        ArrayList AllCerts;

    public ISPSSLRecordListData(ArrayList Certificates)
    {
      try
      {
        this.AllCerts = Certificates;
      }
      catch(Exception ex)
      {
        string ErrorMessage = this._("MSGID_WVH_1D00F81F");
				SetErrorMessage(ErrorMessage,ex);
      }
    }

    public override void SetActualDataSource()
		{
		}

    public override int ItemCount
    {
      get
      {
          if (this.AllCerts != null)
            return this.AllCerts.Count;
          else
              return 0;
      }
    }

    /// <summary>
    /// Builds every certificate into one table regardless of page; each KeyId cell holds the loop
    /// index i, matching the position used by GetCertificateProperties and AssignCertificate.
    /// </summary>
    public override System.Data.DataView GetPage(int page)
    {
      System.Data.DataTable dt_child = new System.Data.DataTable("Fliplist Data Table");
      dt_child.Columns.Add(new System.Data.DataColumn("KeyId", typeof(System.Int32)));
      dt_child.Columns.Add(new System.Data.DataColumn("CommonName", typeof(System.String)));
      dt_child.Columns.Add(new System.Data.DataColumn("Issuer", typeof(System.String)));
      dt_child.Columns.Add(new System.Data.DataColumn("ValidFrom", typeof(System.String)));
      dt_child.Columns.Add(new System.Data.DataColumn("ValidTill", typeof(System.String)));
      for(int i = 0; i < this.AllCerts.Count; i ++)
      {
          W3SVCSSLCertificate temp = (W3SVCSSLCertificate)this.AllCerts[i];
        System.Data.DataRow dr = dt_child.NewRow();

        dr["KeyId"] = i;
        dr["CommonName"] = temp.CommonName;
       dr["Issuer"] = temp.Issuer;
        dr["ValidFrom"] = temp.ValidFrom;
        dr["ValidTill"] = temp.ValidTill;
       dt_child.Rows.Add(dr);
      }
      return dt_child.DefaultView;    
    }

  }

}
