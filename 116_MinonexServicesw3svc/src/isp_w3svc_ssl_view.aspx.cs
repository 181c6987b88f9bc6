using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using admin;

namespace Minonex.Services.w3svc 
{
	public class isp_w3svc_ssl_view : W3SvcISPAdminPage
	{
		#region - Member Variables -
		private ISPSSLViewForm m_SSLForm;
        private string siteName;
        private bool fromAssign;
        #endregion

        protected override void ReadQueryString()
        {
            base.ReadQueryString();
            string _value = Request["fromassign"];
            if (_value != null && _value == "1")
            {
                this.fromAssign = true;
            }
        }

		#region - Listeners -
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// To make sure that the form is initialized properly, we ask the form to create its content
				// explicitly. Otherwise,
				// if you are using relative paths, then the form might not get loaded properly.
				EnsureChildControls();
				try
				{
					m_SSLForm.LoadForm();
				}
				catch(Exception ex)
				{
					string error = _("MSGID_WVH_35886964") + ex.Message;
					SetErrorMessage (error);
				}
			}
		}
		#endregion

		#region - Override(s) -
		public override void RenderForm()
		{
			ISPSSLSingularToolbar toolbar = new ISPSSLSingularToolbar();
			siteName = "Default Web Site";
			Html h = new Html ();
			m_SSLForm = new ISPSSLViewForm();
			try
			{
                W3SVCSSLCertificate cert;
                
                if(this.fromAssign)
                {
                    //load certifcate from session               
                    cert = (W3SVCSSLCertificate) Context.Session["view"];
                }
                else
                {
				    cert = SCIBackend.SSLGetSiteCertInfo (siteName,1);
                }

				// check that this certificate is the default one
                if(!cert.Issuer.Equals("Default Web Site"))
                {
                    toolbar.defaultInstalled = false;
                }

				m_SSLForm.CertProps = cert;
			}
			catch(Exception ex)
			{
				string str=ex.Message;
				m_SSLForm.CertProps = null;
			}
			m_SSLForm.Title = _("MSGID_WVH_1014721E");
			m_SSLForm.Mode=FormTableMode.View;
			HelpId = "iis_view_ssl_requests";
			h += m_SSLForm;

			SetDiveInToolbar(toolbar);
			SetHtml(h);
		}
		#endregion

        #region - Control Initializer -
        /// <summary>
        /// Overridden OnInit() method.
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP .NET Web Forms Code-Behind Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the 
        /// code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.ID = "isp_w3svc_ssl_view";
           	this.Load += new System.EventHandler (this.Page_Load);
        }
        #endregion
	}
}
