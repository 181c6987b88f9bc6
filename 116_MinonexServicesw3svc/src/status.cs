/*
 * Holds the admin UI pieces for a web service: a parked-domain form, toolbars for the SSL pages, a
 * log viewer page, an SSL certificate import page and a service overview page. The pages share one
 * pattern. OnInit wires Page_Load through InitializeComponent, and RenderForm builds a form, adds
 * it to an Html object and passes it to SetHtml. On the first request, Page_Load calls
 * EnsureChildControls before using the form field that RenderForm assigns. Form commands are
 * handled by redirecting to other .aspx pages.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text;  
using System.Web;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using System.Web.UI.WebControls;
using System.Web.UI;
using Minonex.Lib.WVH.UI.MasterDetail;
using Minonex.Lib.UI.I18N;
using I18N = Minonex.Lib.UI.I18N;


namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Form for choosing a host and entering a domain name; its rows exist only when the form is in
	/// EDIT mode.
	/// </summary>
	internal class ParkedDomainForm : FormTable
	{
		/// <summary>
		/// Host names supplied by the constructor; each item is cast to string when the dropdown is
		/// filled, so a non-string item throws InvalidCastException.
		/// </summary>
		private ArrayList m_pdhlist;
		
		public ParkedDomainForm(ArrayList pdhlist)
		{
			m_pdhlist = pdhlist;
		}
		
		protected override void
		OnInit(EventArgs e)
		{			

			// In any other mode no rows are added, so the form has no fields.
			if(this.Mode == FormTableMode.EDIT)			
			{
			
				DropDownListRow phdname = new DropDownListRow( "pdhname" , "Host" , FormTableFlags.REQUIRED_ROW );
			
			
				// Items are added in list order, so the dropdown shows the hosts in the order the
				// caller supplied them.
				for ( int i = 0; i < m_pdhlist.Count;i++)
				{
					phdname.AddItem((string)m_pdhlist[i]);
				}
						
				phdname.EditStyle=FormTableRowStyle.NONE;
						
				Rows.Add(phdname);

			
				FQDNRow fqdnname = new FQDNRow("name", _("MSGID_WVH_1B8C70B0"), FormTableFlags.REQUIRED_ROW ); 

				fqdnname.EditStyle = FormTableRowStyle.NONE;

				Rows.Add(fqdnname);

			}

		}

		//Use this for populating the Form
		public void LoadForm()
		{
			// Builds default values as key/value pairs and pushes them to the form through
			// SetFormProperties.
			SortedList d = new SortedList();
			
			d.Add("phdname" , "Select the host");
			d.Add("host" , "");

			SetFormProperties(d);
		}

		public IDictionary GetData()
		{
			//Use this to get the form data
			return GetFormProperties();
		}
	}

	/// <summary>
	/// Toolbar for the SSL pages; the edit item appears only when defaultInstalled is true, which
	/// is the default.
	/// </summary>
	internal class SSLSingularToolbar : IEToolbar
	{
		/// <summary>
		/// Must be set before OnInit runs, because the items are built once there.
		/// </summary>
		bool m_defaultInstalled=true;
		public bool defaultInstalled
		{
			get
			{
					return m_defaultInstalled;
			}
			set
			{
				m_defaultInstalled=value;
			}
		}
		
		protected override void
			OnInit(EventArgs e)
		{
			 AddItem(_("MSGID_WVH_B4AD345"), "ssl_generate.aspx", "generate");
			 AddItem(_("MSGID_WVH_5193FA3"), "ssl_save.aspx", "import");
			 AddItem(_("MSGID_WVH_2251A1AA"), "ssl_assign.aspx", "assign");
			 AddItem(_("MSGID_WVH_297D44AF"), "ssl_view.aspx", "viewcurrent");

			 // The other items are always added, and uninstall always comes last.
			 if(defaultInstalled)
				AddItem(_("MSGID_WVH_AA84F3A"), "ssl_edit.aspx", "editcurrent");	

			AddItem(_("MSGID_WVH_32A656AA"), "ssl_uninstall.aspx", "uninstall");	

		}
	}

	/// <summary>
	/// Same items as SSLSingularToolbar, but the edit item appears only when defaultInstalled is
	/// false.
	/// </summary>
	internal class ISPSSLSingularToolbar : IEToolbar
	{
		bool m_defaultInstalled=true;


		public bool defaultInstalled
		{
			get
			{
				return m_defaultInstalled;
			}
			set
			{
				m_defaultInstalled=value;
			}
		}
		
		protected override void
			OnInit(EventArgs e)
		{
			 AddItem(_("MSGID_WVH_B4AD345"), "ssl_generate.aspx", "generate");
			 AddItem(_("MSGID_WVH_5193FA3"), "ssl_save.aspx", "import");
			 AddItem(_("MSGID_WVH_2251A1AA"), "ssl_assign.aspx", "assign");
			 AddItem(_("MSGID_WVH_297D44AF"), "ssl_view.aspx", "viewcurrent");

			if(!defaultInstalled)
				AddItem(_("MSGID_WVH_AA84F3A"), "ssl_edit.aspx", "editcurrent");	

			AddItem(_("MSGID_WVH_32A656AA"), "ssl_uninstall.aspx", "uninstall");	

		}
	}

	internal class ParkedDomainToolBar : IEToolbar
	{
		public ParkedDomainToolBar()
		{}	
		
		protected override void
		OnInit(EventArgs e)
		{

			this.AddItem(_("MSGID_WVH_19E25C30"), "config_parkedDomain.aspx", "add");
		}
	}

	internal class TargetDomainToolbar : IEToolbar
	{
		public TargetDomainToolbar()
		{
		}

		protected override void
		OnInit(EventArgs e)
		{
			this.AddItem(_("MSGID_WVH_2457E99A"), "targetDomain.aspx", "list");
		}
	}

	/// <summary>
	/// Shows the log files, either as a form holding the configured URL or by redirecting to a file
	/// manager URL.
	/// </summary>
	public class w3svc_viewlogs : W3svcOrgAdminPage
	{
		private ViewLogForm viewlogform;
		
		private void Page_Load(object sender, EventArgs e)
		{
			// Runs only on the first request; postbacks do nothing here.
			if(!Page.IsPostBack)
			{
				this.EnsureChildControls();
						
				string url = "" ;
				try
				{	
					url = VSCBackend.GetLogFileURL() ;
				}
				catch(Exception exp)
				{
					// On failure url stays empty, so the branch below loads the form with
					// Config.URL.
					SetErrorMessage (exp.Message , exp);
				}

				// An empty url loads the form with the configured URL; a non-empty url is extended
				// with parameters and redirected to.
				if( url != null && url == "" )
					viewlogform.LoadData ( VSCBackend.Config.URL ) ;

				else if ( url != null && url != "" )
				{

					{
						StringBuilder sb = new StringBuilder();
						string orgadmin="";
						
						//Get the user name 
						Minonex.WVH.SiteInfo csi =Globals.WorkingSiteInfo();
						orgadmin = csi.Site.AdminUserName;

						String currentCulture =  System.Globalization.CultureInfo.CurrentUICulture.Name ;
						
						//Get the Css file
						string[] Path = new string[1];
						string filelocation, strLoc;
						int idx;

						// The path is cut at its last '/', keeping that slash; for "a/b/org.css",
						// idx is 3 and strLoc becomes "/org.css".
						filelocation = BrandingHelper.getInstance().GetBrandingFile(Path, "OrganizationCss");
						idx = filelocation.LastIndexOf('/');
						strLoc = filelocation.Remove(0,idx);
						
						// Get the Skin selected
						
						int intStart = Globals.IconPath.ToLower().IndexOf("styles/") + 7;
						int intEnd = Globals.IconPath.ToLower().IndexOf("/images");
						// The skin name sits between "styles/" and "/images" in the icon path. For
						// "/ui/styles/blue/images/", intStart is 4+7=11, intEnd is 15, and the
						// result is "blue".
						string skinname = Globals.IconPath.Substring(intStart, intEnd - intStart);
							
						// Each parameter is appended with a leading '&', and the values are added
						// as they are.
						url = url + "&CSSFile=" + strLoc;
						url = url + "&CurrentSkin=" + skinname;
						url +=	"&FileManagerAction=FOLDEROP";
						url +=	"&FolderOperations=UPLOAD";
						url = url + "&culture=" + currentCulture;
						url = url + "&orgadmin=" + orgadmin;
						url +=	"&FullPath=";
						url +=	"&StatusBar_Message_Error=";
						url +=	"&StatusBar_Message_Warning=";
						url +=	"&StatusBar_Message_Succes=";

						// Passing false lets the rest of the page lifecycle run instead of ending
						// the response at once.
						Response.Redirect(Globals.GetFramePath(url),false);
					}
				}
			}
		}	

		public override void
		RenderForm()
		{
			//Render HTML Form
			Html h = new Html();
			
			this.viewlogform = new ViewLogForm();
			this.viewlogform.Title = _("MSGID_WVH_1C8608DE");
			this.viewlogform.HasButtons = false;			
			
			h += this.viewlogform;			
			this.SetHtml(h);
		}

		protected override void OnInit(EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "w3svc_viewlogs";
			this.Load += new EventHandler(this.Page_Load);

		}
	}

	/// <summary>
	/// Page for importing an SSL certificate from its text; it reads the certificate data kept in
	/// the session.
	/// </summary>
	public class isp_w3svc_ssl_save : W3SvcISPAdminPage
	{
		private string CertificateText;
		private W3SVCSSLCertificate CertificateSubject;			
		private string siteName;
		private ISPSaveSSLForm m_SSLForm;
		
		private void Page_Load(object sender, EventArgs e)
		{
				// These session values are read again on every request, postbacks included.
				CertificateText = (string)Session["W3SVCSSLCertificateText"];
				CertificateSubject = (W3SVCSSLCertificate)Session["W3SVCSSLCertificateSubject"];

				siteName = "Default Web Site";
				
			if(!Page.IsPostBack)
			{
				this.EnsureChildControls();
				
				
				try 
				{	



					SaveSSLCertificate data = new SaveSSLCertificate();
					data.Text = CertificateText;

					m_SSLForm.LoadForm(data);
				}
				catch(Exception exp)
				{
					// If loading fails, the message is stored in the session and the user is sent
					// back to ssl_view.aspx.
					string exceptionCaught = _("MSGID_WVH_300A948B") + exp.ToString();
					this.SetSessionErrorMessage(exceptionCaught,exp);
					Response.Redirect("ssl_view.aspx");
				}
			}
		
		}

		private void
		Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "save":
					// Validation failure leaves the page as it is so the validators can show their
					// messages.
					if (Page.IsValid == false)
						return;

					try
					{
						this.SaveSSLCertificate();
						
						// Runs only if the save did not throw; otherwise the catch shows the
						// localized message on this page.
						Context.Response.Redirect("ssl_assign.aspx");
					}
					catch(Exception exp)
					{
						this.SetErrorMessage(
							I18N.Helper.GetLocalizedMessage(exp));
					}
					break;

				case "cancel":
					Response.Redirect("ssl_view.aspx");
					break;
			}
		}

		private void SaveSSLCertificate()
		{
		
			// The fields are reloaded from login-level data, and the certificate text actually
			// sent comes from the form via mapToSaveSSLCertificate.
			siteName = _("MSGID_WVH_1D1232DD");
			CertificateSubject = (W3SVCSSLCertificate)Globals.LoginLevelData["W3SVCSSLCertificateSubject"];
			CertificateText = (String)Globals.LoginLevelData["W3SVCSSLCertificateText"];
			
			SaveSSLCertificate data = m_SSLForm.mapToSaveSSLCertificate();

			try 
			{
				// The certificate is always installed on the site named "Default Web Site", with 1
				// as the third argument.
				SCIBackend.SSLInstallCertForSite(data.Text,"Default Web Site",1);
			}
			catch(Exception)
			{
				// Any backend error is replaced by one localized message, so callers see only that
				// text.
				throw new Exception(_("MSGID_WVH_55197F6"));
			}

		}
				
		public override void RenderForm()
		{
			SetDiveInToolbar(new ISPSSLSingularToolbar());

			Html h = new Html();
			this.m_SSLForm = new ISPSaveSSLForm();
			this.m_SSLForm.Title = _("MSGID_WVH_116D08FE");
			Globals.PageNameValue = _("MSGID_WVH_116D08FE");
			m_SSLForm.Mode = FormTableMode.NEW;

			this.HelpId = "iis_http_access_settings";

			this.m_SSLForm.Command += new CommandEventHandler(this.Form_Action_Handler);			
			h += this.m_SSLForm;
			this.SetHtml(h);
		}


		protected override void OnInit(EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);

		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "isp_w3svc_ssl_save";
			this.Load += new EventHandler(this.Page_Load);

		}

	}

	
	/// <summary>
	/// Plain data holder for certificate text and an HTTP access flag.
	/// </summary>
	public class ISPSaveSSLCertificate
	{
		public string Text;
		public bool HTTPAccess ;
	}


	/// <summary>
	/// Read-only overview of the service configuration, with buttons that lead to the edit page or
	/// back to the shortcuts page.
	/// </summary>
	public class W3SvcISPOverview : W3SvcISPAdminPage
	{
		private W3SvcISPOverviewForm mW3SvcOverview;
		private EDictionary md;

		public W3SvcISPOverview()
		{
			mW3SvcOverview = null;

		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				this.EnsureChildControls();

				try
				{
					W3SvcSCIConfig Config = SCIBackend.Config;
					
					//bug 7007 This will make sure that we get the correct value for the bandwidth limit. 
					Config.ServerSamplingInterval = Convert.ToInt32(this.SCIBackend.Invoke("GetBWTimeInterval",null).ToString());

					// Any failure here, such as a non-numeric interval that makes Convert.ToInt32
					// throw, is shown as an error on the form.
					this.mW3SvcOverview.LoadForm(Config);
				}
				catch (Exception exp) 
				{
					this.mW3SvcOverview.SetErrorMessage(exp.Message);
				}

			}		
		}

		private void
			Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "edit":
					Response.Redirect("configureW3SVC.aspx");
					break;
				case "cancel":
					Response.Redirect("../../svc-comp-inst/shortcuts.aspx");
					break;
			}

		}

		public override void RenderForm()
		{
			// The toolbar is built for the site name stored in the session under "SelectedSite".
			SetDiveInToolbar(new W3SvcISPSingularToolbar((string)Session["SelectedSite"]));
			Html h = new Html();
			this.mW3SvcOverview = new W3SvcISPOverviewForm();
			this.mW3SvcOverview.HasButtons = false;
			this.mW3SvcOverview.Title = _("MSGID_WVH_297913C");
			this.mW3SvcOverview.Mode = FormTableMode.VIEW ;
			this.HelpId = "wvh_overview_iis_bandwidth_sampling_interval";
			this.mW3SvcOverview.Command += new CommandEventHandler(this.Form_Action_Handler);
			h += this.mW3SvcOverview;
			this.SetHtml(h);
		}

		protected override void OnInit(EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "W3SVCOverview";
			this.Load += new EventHandler(this.Page_Load);
		}
	}
}
