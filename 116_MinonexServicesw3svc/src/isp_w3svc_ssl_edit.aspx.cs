/*
 * Shows the SSL certificate of the default web site (site 1) and handles the remove, save and
 * cancel commands. RenderForm loads certificate info from SCIBackend into an ISPSSLViewForm and
 * wires its Command event to Form_Action_Handler; Page_Load fills the form on the first request.
 * Remove deletes the certificate, starts Launch.exe from the install path in the registry, resets
 * the site's SecureBindings to ServerIP on port 443 and redirects to ssl_assign.aspx.
 */
namespace Minonex.Services.w3svc
{
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.DirectoryServices;
	using System.Web.UI.WebControls;
	using Microsoft.Win32;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.CP.Lib;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.WVH;
	using Minonex.Lib.Utility;

	public class isp_w3svc_ssl_edit : W3SvcISPAdminPage
	{	
		private ISPSSLViewForm m_SSLForm;
		private string siteName;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// EnsureChildControls comes first so that m_SSLForm exists before LoadForm uses
				// it.
				EnsureChildControls();
				try
				{
					m_SSLForm.LoadForm();
				}
				catch(Exception ex)
				{
					SetErrorMessage(_("MSGID_WVH_2BC69AC3"), ex);
				}
			}
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			// Get the command name
			switch( e.CommandName )
			{
				case "remove":
				try 
				{
					DeleteSSLCertificate();
				}
				catch(Exception ex)
				{
					_("MSGID_WVH_E42C8D4" + ex.Message);
				}

				// The registry path gets "bin\ServiceComponents\w3svc\Launch.exe" appended
				// directly, so the stored path must end with a backslash; the process is started
				// without waiting for it.
				RegistryKey cpRegKey = Registry.LocalMachine.OpenSubKey("Software\\Minonex\\WEBppliance", false);
				string cpBaseDir = cpRegKey.GetValue("CPInstallPath").ToString();
				cpBaseDir += "bin\\ServiceComponents\\w3svc\\Launch.exe";
				Process launchProcess = new Process();
				launchProcess.StartInfo.FileName = cpBaseDir;
				launchProcess.Start();

				// Removing the certificate also removes the secure bindings that used it.
				RegistryKey reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
				string serverIP = reg.GetValue("ServerIP").ToString();
				DirectoryEntry deDefaultSite = new DirectoryEntry("IIS://localhost/w3svc/1");
				string sslListeningPort = serverIP + ":443:";
				deDefaultSite.Properties["SecureBindings"].Value = sslListeningPort;
				deDefaultSite.CommitChanges();
				deDefaultSite.Close();
				// These steps run whether or not the delete above succeeded, because its exception
				// is caught.
				Context.Response.Redirect("ssl_assign.aspx");
				break;

				case "save":
				try
				{
					SaveSSLSettings();
					// The redirect happens only if SaveSSLSettings returns without throwing;
					// otherwise the localized error is shown on this page.
					Response.Redirect("ssl_view.aspx");
				}
				catch(Exception ex)
				{
					SetErrorMessage(String.Format(_("MSGID_WVH_1386DFB9"), Helper.GetLocalizedMessage(ex)));
				}
				break;

				case "cancel":
				Response.Redirect("ssl_view.aspx");
				break;

				default:
				break;
			}
		}

		private void SaveSSLSettings()
		{
		}

		private void DeleteSSLCertificate()
		{
            // Nothing is removed unless the form maps its certificate properties to a non-null
            // object.
            W3SVCSSLCertificate sslCert = m_SSLForm.mapToCertProps();
            if (sslCert != null)
            {
                SCIBackend.SSLRemoveCertificateFromSite("Default Web Site", 1);
            }
        }
		
		public override void RenderForm()
		{
			/* Display widgets dynamically */
            WebControl currentToolbar = new ISPSSLSingularToolbar();
			siteName = (string)Context.Session["SelectedSite"];

			Html html = new Html();
			m_SSLForm = new ISPSSLViewForm();

			try
			{
                m_SSLForm.CertProps = SCIBackend.SSLGetSiteCertInfo("Default Web Site", 1);
                // Any issuer other than "Default Web Site" tells the toolbar that no default
                // certificate is installed. If SSLGetSiteCertInfo throws, CertProps becomes null
                // and no toolbar is attached.
                if (!m_SSLForm.CertProps.Issuer.Equals("Default Web Site"))
                {
                    ((ISPSSLSingularToolbar)currentToolbar).defaultInstalled = false;
                }

                SetDiveInToolbar(currentToolbar);
			}
			catch
			{	
                m_SSLForm.CertProps = null;
			}

			m_SSLForm.Title = _("MSGID_WVH_22DB779D");
            m_SSLForm.Mode = FormTableMode.Configure;
			this.HelpId = "wvh_edit_remove_ssl_certificates";

			/* Add Command Handler for save/cancel*/
			m_SSLForm.Command += new CommandEventHandler(Form_Action_Handler);
			html += m_SSLForm;

			SetHtml(html);
		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit so that Page_Load is subscribed before the
		/// base initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		private void InitializeComponent()
		{
			this.ID = "isp_w3svc_ssl_view";
			this.Load += new System.EventHandler(Page_Load);
		}
	}
}
