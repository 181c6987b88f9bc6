/*
 * A page for generating an SSL certificate request. Page_Load looks up the site name on every
 * request and, on the first, fills the form for it. RenderForm builds the form and routes its
 * commands to Form_Action_Handler. On "add", the handler runs GenerateSSLCertificate, which sends
 * the form's certificate fields to the backend and stores the subject, the request text and a show
 * flag in Globals.LoginLevelData. It then redirects to ssl_generate.aspx.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib;
using s = Minonex.WVH.Service.frontend;
using Minonex.Lib.UI;
using Minonex.CP.Lib;


namespace Minonex.Services.w3svc
{
	public class w3svc_ssl_generate : W3svcOrgAdminPage
	{
		//Form header - top part
		private SSLForm m_SSLForm;
		private string siteName = null;

		private void Page_Load(object sender, System.EventArgs e)
		{
			siteName = _GetSiteName();
			if(!this.Page.IsPostBack)
			{
				// m_SSLForm is assigned only in RenderForm, so LoadForm depends on
				// EnsureChildControls having run it.
				this.EnsureChildControls();
				m_SSLForm.LoadForm(siteName);
			}
		}
		#region Event Handlers
		/// <summary>
		/// Handle cancel and add button events.
		/// </summary>
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			string strErrorMsg;

			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect("ssl_view.aspx");
					break;

				case "add":
					if (this.Page.IsValid)
					{
						try
						{	
							GenerateSSLCertificate();
							Context.Response.Redirect("ssl_generate.aspx",true);
						}
						catch (Exception ex)
						{
							strErrorMsg= _("MSGID_WVH_8632A08") + ex.Message;
							SetErrorMessage(strErrorMsg);
						}
					}
					break;
			}
		}

		#endregion Event Handlers

		private void GenerateSSLCertificate()
		{
			// Replaces the name set in Page_Load with the "SelectedSite" entry of LoginLevelData.
			siteName = (string)Minonex.CP.Lib.Globals.LoginLevelData["SelectedSite"];
			W3SVCSSLCertificate certificate = m_SSLForm.mapToW3SVCSSLCertificate();
			// This check comes before the backend call, so a country code such as "USA" stops the
			// request with this message.
			if(certificate.CountryCode.Length != 2)
			{
				throw new Exception("Country code has to be exact 2 characters.");
			}
			string certString = VSCBackend.SSLGenerateRequest(certificate);
			// These entries keep the subject, the request text and the show flag in LoginLevelData
			// after the handler redirects.
			Minonex.CP.Lib.Globals.LoginLevelData["W3SVCSSLCertificateSubject"] = certificate;
			Minonex.CP.Lib.Globals.LoginLevelData["W3SVCSSLCertificateText"] = certString;
			m_SSLForm.DisplayCertificateText=true;
			Minonex.CP.Lib.Globals.LoginLevelData["ShowRequest"] = true;
		}

		public override void RenderForm()
		{
			this.SetDiveInToolbar(new SSLSingularToolbar());
			Html html = new Html();

			m_SSLForm = new SSLForm();
			m_SSLForm.Title = _("MSGID_WVH_2507004C");
			Minonex.CP.Lib.Globals.PageNameValue = _("MSGID_WVH_2507004C");
			m_SSLForm.Mode = FormTableMode.Add;
			this.HelpId = "iis_generate_ssl_requests";
			m_SSLForm.Command += new CommandEventHandler(this.Form_Action_Handler);			
			html += m_SSLForm;
			SetHtml( html );
		}

		private string _GetSiteName()
		{
			return VSCBackend.GetSiteName();
		}

		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load before base.OnInit, so the handler is in
			// place before Load fires.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "w3svc_ssl_generate";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
