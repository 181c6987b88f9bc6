/*
 * Shows a certificate text in a SaveSSLForm and installs it for the site. Page_Load reads the
 * text, subject and selected site from the session, and on the first request loads the text into
 * the form through a SaveSSLCertificate holder. A save command maps the form back to that holder,
 * passes its Text to VSCBackend.SSLInstallCertForSite and redirects to ssl_assign.aspx. If the
 * form fails to load, the error is stored in the session and the page redirects to ssl_view.aspx.
 */
namespace Minonex.Services.w3svc
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.FormTable;
	using Minonex.CP.Lib;

	/// <summary>
	/// Plain holder passed between this page and SaveSSLForm, with Text carrying the certificate
	/// text.
	/// </summary>
	public class SaveSSLCertificate
	{
		public string Text;
		public bool HTTPAccess;
		public SaveSSLCertificate()
		{

		}
	}
	public class w3svc_ssl_save : W3svcOrgAdminPage
	{	
		private string CertificateText;
		private W3SVCSSLCertificate CertificateSubject;
		private string siteName;
		private SaveSSLForm m_SSLForm;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// These session values are read on every request, postbacks included.
			CertificateText = (string)Session["W3SVCSSLCertificateText"];
			CertificateSubject = (W3SVCSSLCertificate)Session["W3SVCSSLCertificateSubject"];
			siteName = (string)Session["SelectedSite"];

			if (!Page.IsPostBack)
			{
				EnsureChildControls();
				try
				{
					SaveSSLCertificate sslCertificate = new SaveSSLCertificate();
						sslCertificate.Text = CertificateText;
					m_SSLForm.LoadForm(sslCertificate);
				}
				catch(Exception ex)
				{
					string _Msg = _("MSGID_WVH_31E1D458") + ex.ToString();
					// The error goes into the session rather than onto this page because the
					// redirect below leaves the page.
					SetSessionErrorMessage(_Msg, ex);
					Response.Redirect("ssl_view.aspx");
				}
			}
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			// Get the command name
			switch( e.CommandName )
			{
				case "save":
				if(Page.IsValid)
				{
					try
					{
						SaveSSLCertificate();
						// Passing false keeps the redirect's thread abort out of the catch below,
						// so it is not reported as a save error.
						Context.Response.Redirect("ssl_assign.aspx", false);
					}
					catch(Exception ex)
					{
						SetErrorMessage(Helper.GetLocalizedMessage(ex));
					}
				}
				break;
				

				case "cancel":
				Response.Redirect("ssl_view.aspx");
				break;
				

				default:
				break;
			}
		}

		private void SaveSSLCertificate()
		{
			siteName = (string)Context.Session["SelectedSite"];
			CertificateSubject = (W3SVCSSLCertificate)Session["SSLCertificateSubject"];
			CertificateText = (string)Session["SSLCertificateText"];

			// The certificate that gets installed is the text mapped back from the form.
			SaveSSLCertificate sslCertificate = m_SSLForm.mapToSaveSSLCertificate();
			try
			{
				//Install Certificate
				VSCBackend.SSLInstallCertForSite(sslCertificate.Text);
			} 
			catch(Exception)
			{
				// Any install failure is replaced by this one localized message, which
				// Form_Action_Handler then shows.
				throw new Exception ( _("MSGID_WVH_55197F6"));
			}
		}
		public override void RenderForm()
		{
			SetDiveInToolbar(new SSLSingularToolbar());

			Html html = new Html();
			m_SSLForm = new SaveSSLForm();
			
			this.m_SSLForm.Title = this._("MSGID_WVH_116D08FE");
            Globals.PageNameValue = this._("MSGID_WVH_116D08FE");

			m_SSLForm.Mode = FormTableMode.Configure;
			this.HelpId = "iis_http_access_settings";
			
			/* Add Command Handler for save/cancel*/
			m_SSLForm.Command += new CommandEventHandler(Form_Action_Handler);
            html += m_SSLForm;

			SetHtml(html);
		}

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		private void InitializeComponent()
		{
			this.ID = "w3svc_ssl_save";
			this.Load += new System.EventHandler(Page_Load);
		}
	}
}
