/*
 * Admin pages for a site's web service: removing and viewing SSL certificates, listing custom
 * error pages and subdomains, editing a host header and the service settings, adding a parked
 * domain, and a read-only user overview. Each page class builds its form or list in RenderForm and
 * hands it to SetHtml. On the first, non-postback request it loads the initial values in OnLoad or
 * Page_Load. It handles the control's Command event by calling a backend and then usually
 * redirecting to a list or overview page. Fliplist subclasses set up the list columns, and
 * DataSource subclasses turn backend dictionaries into DataViews. Values that must survive a
 * postback are kept in ViewState.
 */
using System;
using System.Collections;
using System.Data;
using System.Resources;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.DirectoryServices;

using Minonex.WVH;
using Minonex.WVH.ProvisionAPI;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.Admin.UI;

using Minonex.Lib.Admin;
using Minonex.Lib.Admin.MetabaseClient;
using Minonex.Lib.Admin.BackupRestore;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Panel;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Tasks;
using Minonex.Lib.Admin.WebConsole;
using Minonex.Lib.Admin.UserStatistics;

namespace Minonex.Services.w3svc
{
	public class w3svc_ssl_uninstall : W3svcOrgAdminPage
	{
		/// <summary>
		/// Kept in ViewState so the table enumerated on the first request is still there when the
		/// remove postback arrives, without asking the backend again; whatever is stored must
		/// therefore be serializable into ViewState.
		/// </summary>
		protected Hashtable AllCerts
		{
			get
			{
				return ViewState ["AllCerts"] as Hashtable;
			}
			set
			{
				ViewState ["AllCerts"] = value;
			}
		}
		
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!Page.IsPostBack)
			{
				// Filled only on the first request; postbacks reuse the ViewState copy.
				AllCerts = VSCBackend.SSLEnumerateCertificatesForSite ();;
			}
			return;
		}

		public override void RenderForm()
		{
			// Set Toolbar for Resseller/Organization/Domain level
			SetDiveInToolbar(new SSLSingularToolbar());


			Html finalhtml = new Html();

			UninstallSSLForm mtControl = new UninstallSSLForm();
			
			mtControl.Title = _("MSGID_WVH_1BDE6586");
			
			// Set the Current ASP.Net Page Name for Help Id Mapping 
			Globals.PageNameValue   =   _("MSGID_WVH_1BDE6586");
			HelpId = "iis_remove_ssl_requests";			

			// The list's data source gets both the backend and the cached certificate table, so it
			// works from the same set that the remove handler later looks up.
			mtControl.DataSource = new SSLRecordListData(VSCBackend, AllCerts);
			mtControl.Command += new System.Web.UI.WebControls.CommandEventHandler(Form_Action_Handler);				
			finalhtml += mtControl;

			SetHtml(finalhtml);
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			string arg;
 
			switch (e.CommandName)
			{
				case "remove":
				try 
				{
					arg = e.CommandArgument.ToString();

					// The command argument is used as the key into AllCerts; if no entry matches,
					// cert is null and reading KeyId throws, which lands in the catch below.
					W3SVCSSLCertificate cert = (W3SVCSSLCertificate)AllCerts [arg];

					// The certificate is uninstalled first, and the require-SSL flag is cleared
					// only after that call returns without throwing.
					VSCBackend.SSLUninstallCertificate (cert.KeyId); 

                    // Reset the Flag in theplugin 
                    VSCBackend.SetRequiresSSLFlag(false);

                }
				catch (Exception ex)
				{
					string msg = string.Format(_("MSGID_WVH_35B77187"), Helper.GetLocalizedMessage(ex));
					// The message goes to the session variant because the page redirects right
					// after, whether the removal worked or failed.
					SetSessionErrorMessage(msg, ex);
				}
				
				// redirect 
				Response.Redirect("ssl_generate.aspx");
				break;
			}
		}				
	}

	internal class UninstallSSLForm : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ID = "sslcerts";
			Title = _("MSGID_WVH_347D9677");

			ShowAlwaysAllItems = true;


			// Each row gets a remove action tied to the KeyId field, and its Command is passed on
			// through ParentCommandHandler; the page subscribes in RenderForm and acts on the
			// "remove" command name.
			ActionsColumn ipaction = new ActionsColumn("KeyId");
			Minonex.Lib.UI.Fliplist.Action delAction = new Minonex.Lib.UI.Fliplist.Action(ActionType.Remove);
			delAction.Text = _("MSGID_WVH_1B9814EC");
			ipaction.Actions += delAction;

			ipaction.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(ipaction);

			// Values to be extracted from the CERT information
			AddColumn("CommonName", _("MSGID_WVH_27CCAB41"), true, false, false);
			AddColumn("Issuer", _("MSGID_WVH_25984998"), false, false, false);
			AddColumn("ValidFrom", _("MSGID_WVH_20CEAABF"), false, false, false);
			AddColumn("ValidTill", _("MSGID_WVH_11148F3A"), false, false, false);
		}
	}

	/// <summary>
	/// Summary description for list_customerror.
	/// </summary>
	public class list_customerror : W3svcOrgAdminPage
	{
		public override void RenderForm()
		{
			Html finalhtml = new Html();

			CustomErrorList list = new CustomErrorList();
			// Adds a toolbar link above the list that leads to the upload page for error files.
			list.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_2129EFC4"), "upload_errorfile.aspx"));
			// Pass the fields to Fliplist 
			list.DataSource = new CustomErrorListData(VSCBackend);
			HelpId = "iis_customize_error_pages";

			finalhtml += list;
			SetHtml(finalhtml);
		}
	}

	internal class CustomErrorList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ID = "customerrors";
			Title = _("MSGID_WVH_18B58AF");

			ActionsColumn col1 = new ActionsColumn("customerrorinfo");
			// The {0} placeholder is filled from the customerrorinfo field, which holds the whole
			// CustomErrorInfo object for the row.
			col1.Actions += new ActionLink(ActionType.Update, "edit_customerror.aspx?customerrorinfo={0}");
			col1.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(col1);

			//Hyperlink column  for error code
			HLinkColumn col2 = new HLinkColumn("errorcode", _("MSGID_WVH_275840EE"));
			col2.DataNavigateUrlField = "customerrorinfo";
			// The error-code hyperlink points at the same edit URL as the update action, so both
			// open the same editor.
			col2.DataNavigateUrlFormatString = "edit_customerror.aspx?customerrorinfo={0}";
			col2.ItemStyle.Width = new Unit(90,UnitType.Pixel);
			AddColumn(col2, true, true, false);

			//Bound column for Message type
			BoundColumn col3 = new BoundColumn();
			col3.DataField = "type";
			col3.HeaderText = _("MSGID_WVH_2B566152");
			col3.ItemStyle.Width = new Unit(75,UnitType.Pixel);
			AddColumn(col3, true, true, false);

			AddColumn("description", _("MSGID_WVH_36722C74"), false, true, false);

		}
	}

	internal class CustomErrorListData : Minonex.Lib.DataSource
	{
		private W3SvcVSCBackend _backend;
		public CustomErrorListData(W3SvcVSCBackend backend)
		{
			_backend=backend;
		}
		
		/// <summary>
		/// Builds one row per CustomErrorInfo from the backend, with a string error code, a
		/// localized type label, the description and the info object itself; a null result from
		/// ListCustomErrors gives an empty table instead of an exception.
		/// </summary>
		protected override DataView GetData()
		{
			EDictionary errorsDict=_backend.ListCustomErrors();

			if (errorsDict == null)
			{
				errorsDict = new EDictionary();
			}

			Hashtable CustomErrors = (Hashtable) errorsDict;

			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("errorcode", typeof(string)));
			dt.Columns.Add(new DataColumn("type", typeof(string)));
			dt.Columns.Add(new DataColumn("description", typeof(string)));
			dt.Columns.Add(new DataColumn("customerrorinfo", typeof(CustomErrorInfo)));

			DataRow dr;

			foreach(CustomErrorInfo ce in CustomErrors.Values)
			{
				dr = dt.NewRow();
				dr["errorcode"] = ce.m_ErrorCode;

				// Only FILE, URL and Default are mapped to labels; any other value leaves the type
				// cell as DBNull.
				switch(ce.m_MessageType)
				{
					case ErrorMessageType.FILE:
						dr["type"] = _("MSGID_WVH_39C1AD5C");
						break;
					case ErrorMessageType.URL:
						dr["type"] = _("MSGID_WVH_1D32CB84");
						break;
					case ErrorMessageType.Default:
						dr["type"] = _("MSGID_WVH_3806D553");
						break;
				}
				
				// Give the description of ASP/Redirect Erros here.
				dr["description"] = ce.m_Description;
                // The object itself is stored so the action and hyperlink columns can format it
                // into the edit URL.
                dr["customerrorinfo"] = ce;
                dt.Rows.Add(dr);
			}
			
			return (dt.DefaultView);
		}
	}
	
	public class edit_hostheader : W3svcOrgAdminPage
	{
		private HostHeaderInfoForm m_edithostheader;
	
		protected override void ReadQueryString()
		{
			base.ReadQueryString();

			// Bug fix #16090 : Web.config file requires html decoding
			// Don't change this to app.GetProperty, in app.GetProperty the value is read by "Context.Request.QueryString" which is an "UrlDecode".

			if ( Request["hhinfo"] != null )
			{
				// The raw request value is parsed into a HostHeaderInfo and kept in ViewState, so
				// SaveHostHeader still has the original entry on postback.
				hhinfo = new HostHeaderInfo(Request["hhinfo"]);
			}
		} 

		protected HostHeaderInfo hhinfo
		{
			get
			{
				return ViewState["hhinfo"] as HostHeaderInfo;
			}
			set
			{
				ViewState["hhinfo"] = value;
			}
		}
	
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!Page.IsPostBack)
			{
				// Add both rows in the form by explicit call to page load
				EnsureChildControls();
				m_edithostheader.LoadForm(hhinfo);
			}
			return;
		}
	
		public override void RenderForm()
		{
			Html finalhtml = new Html();

			m_edithostheader = new HostHeaderInfoForm();
			m_edithostheader.Title = _("MSGID_WVH_2AF67435");
			m_edithostheader.Mode = FormTableMode.update;
			HelpId = "iis_edit_host_header";

			// Add an Event handler for the Command
			m_edithostheader.Command += new CommandEventHandler(Form_Action_Handler);

			finalhtml += m_edithostheader;
			SetHtml(finalhtml);
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel" :
					Response.Redirect("list_hostheader.aspx");
					break;
				case "save" :
					if (Page.IsValid) 
					{
						try
						{
							SaveHostHeader();
							// Passing false keeps the response from ending at once, so no
							// ThreadAbortException reaches the catch below and gets shown as a
							// save error.
							Response.Redirect("list_hostheader.aspx", false);
						}
						catch(Exception ex)
						{
							// Other errors. Show generic message and return
							SetErrorMessage(string.Format(_("MSGID_WVH_3699C13E"),Helper.GetLocalizedMessage(ex)));
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// Sends the old and new host header to EditHostHeader as EDictionary values. For example,
		/// old port 80 and form port 8080 with no name entered: the old name is copied into the new
		/// info and both are passed on. If the port is unchanged, the method returns without
		/// calling the backend.
		/// </summary>
		private void SaveHostHeader()
		{
			// Pass both HostHeaders to Backend, Convert old hhinfo to EDictionary and extract new hostHeader from the form
			EDictionary od = EDictionary.Class2EDictionary(hhinfo);

			HostHeaderInfo new_hhinfo = m_edithostheader.GetData();

			if(hhinfo.Port == new_hhinfo.Port)
				return;

			if(new_hhinfo.Name == null)
				new_hhinfo.Name = hhinfo.Name;

			EDictionary nd = EDictionary.Class2EDictionary(new_hhinfo);

			VSCBackend.EditHostHeader (od, nd);
		}
	}

	/// <summary>
	/// Summary description for w3svc_config_edit.
	/// </summary>
	public class w3svc_config_edit : W3svcOrgAdminPage
	{
		private W3SVCForm m_W3SVCForm;
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!Page.IsPostBack)
			{
				EnsureChildControls();

				try
				{
					// Pass the fields to w3svcform 
					// and call LoadData
					W3SvcVSCConfig Data = VSCBackend.Config;
					// The form is filled from the live configuration; any failure sends the user
					// back to the overview with a session message.
					m_W3SVCForm.LoadForm(Data);
				}
				catch(Exception ex)
				{
					string msg = _("MSGID_WVH_3973E969");
					SetSessionErrorMessage(msg, ex);
				
					// redirect backt to overview
					Response.Redirect("config_overview.aspx");
				}
			}
			return;
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel" :
					Response.Redirect("config_overview.aspx");
					break;
				case "save" :
					if (Page.IsValid) 
					{
						try
						{
							EditW3svcMetaProperties();

							// Same as in the host header page: passing false stops a redirect
							// exception from being caught and reported as a save failure.
							Context.Response.Redirect("config_overview.aspx", false);

							break;							
						}
						catch(Exception ex)
						{
							SetErrorMessage(_("MSGID_WVH_288D73E6"), ex);
							break;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Copies the form values onto the object returned by VSCBackend.Config and then calls
		/// SaveConfigChanges. A missing or wrongly typed entry makes a cast throw before anything
		/// is saved, and the caller shows that as an error.
		/// </summary>
		private void EditW3svcMetaProperties()
		{
			IDictionary data = m_W3SVCForm.GetFormProperties();

			W3SvcVSCConfig vscconfig = VSCBackend.Config;

			// Convert.ToInt32 accepts a number or a numeric string and throws FormatException on
			// anything else.
			vscconfig.Timeout = Convert.ToInt32(data["Timeout"]);
			vscconfig.ReverseDNS = (bool)data["EnableReverseDNS"];
			// The log type is taken from the form only when both ChangeLogFormat and SiteLogs are
			// true.
			if(vscconfig.ChangeLogFormat && vscconfig.SiteLogs)
				vscconfig.LogType = (string)data["LogType"];
			else
				vscconfig.LogType = VSCBackend.Config.LogType;
			
			vscconfig.DocEnableDefault = (bool)data["DocEnableDefault"];
			vscconfig.DefaultDocument = (string)data["DefaultDocument"];
			// The word "none", in any letter case, is stored as an empty default document.
			if(vscconfig.DefaultDocument.ToLower()=="none")
				vscconfig.DefaultDocument = "";
			vscconfig.DocEnableFooter = (bool)data["DocEnableFooter"];
			vscconfig.DocFooterString = (string)data["DocFooterFile"];
			vscconfig.DocFooterFile = (string)data["DocFooterFile"];
			
			vscconfig.IISPermDirectoryBrowsing = (bool)data["Browsing"];
			vscconfig.IISPermRead = (bool)data["Read"];
			vscconfig.IISPermWrite = (bool)data["Write"];

			// ASPNetVersion is overwritten only when the form supplied a value, so a form without
			// that field keeps the current version.
			if(data["ASPNetVersion"]!= null)
				vscconfig.ASPNetVersion = (string)data["ASPNetVersion"];
			
			// A footer of "none" in any case, or an empty one, is normalized to an empty string.
			if(vscconfig.DocFooterString.ToLower()=="none" || vscconfig.DocFooterString.ToLower()=="")
				vscconfig.DocFooterString="";

			VSCBackend.SaveConfigChanges();
		}

		public override void RenderForm()
		{
			Html finalhtml = new Html();

			// The form is built from the current configuration so it can decide which rows to show
			// before LoadForm fills them.
			m_W3SVCForm = new W3SVCForm(VSCBackend.Config);
			
			m_W3SVCForm.Title = _("MSGID_WVH_681ABA0");
			m_W3SVCForm.Mode = FormTableMode.update;
			HelpId = "iis_edit_service_configuration";

			// Add an Event handler for the Command
			m_W3SVCForm.Command += new CommandEventHandler(Form_Action_Handler);

			finalhtml += m_W3SVCForm;
			SetHtml(finalhtml);
		}
	}

	/// <summary>
	/// Summary description for list_subdomain.
	/// </summary>
	public class list_subdomain : W3svcOrgAdminPage
	{
		public override void RenderForm()
		{
			Html finalhtml = new Html();
			SubDomainList list = new SubDomainList();
			list.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_40BA175"), "create_subdomain.aspx"));
			// Pass the fields to Fliplist 
			list.DataSource = new SubDomainListData(VSCBackend);
			HelpId = "iis_view_subdomain";

			// Bind for commands from list
			list.Command += new CommandEventHandler(List_Action_Handler);
			
			finalhtml += list;
			SetHtml(finalhtml);
		}

		private void List_Action_Handler(object sender, CommandEventArgs e)
		{
			// Only the remove command is handled; every other command is ignored.
			if (e.CommandName != "remove")
				return;

			//e.CommandArgument contains name of the subdomain to be deleted
			string subDomain = (string) e.CommandArgument;
			try
			{
				VSCBackend.DeleteSubDomain(subDomain);
			}
			catch(Exception ex)
			{
				string msg = string.Format(_("MSGID_WVH_10DE8AF3"), Helper.GetLocalizedMessage(ex));
				SetErrorMessage(msg);
			}
			// The page always redirects to itself, so the list is rebuilt from the backend after a
			// delete or a failed delete.
			Response.Redirect("list_subdomain.aspx");
		}
	}

	internal class SubDomainList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ID = "subdomains";
			Title = _("MSGID_WVH_1137F322");

			//show all items
			ShowAlwaysAllItems = true;
			AddColumn("name", _("MSGID_WVH_1B8C70B0"), true, false, false);
			
			// Set a Confirmation Dialog during DELETE action 
			ActionsColumn actCol = new ActionsColumn("metaid");
			actCol.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Remove, false);

            actCol.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actCol);
		}
	}
	
	internal class SubDomainListData : Minonex.Lib.DataSource
	{
		private W3SvcVSCBackend _backend;
		public SubDomainListData(W3SvcVSCBackend backend)
		{
			_backend=backend;
		}
		
		/// <summary>
		/// One row per SubDomainInfo, holding its MetaIndex and Name; a null result from
		/// ListSubDomains gives an empty list.
		/// </summary>
		protected override DataView GetData()
		{
			EDictionary subDomains=_backend.ListSubDomains();

			if (subDomains == null)
			{
				subDomains = new EDictionary();
			}

			Hashtable subDomainInfoHashtable = (Hashtable) subDomains;

			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("metaid", typeof(string)));
			dt.Columns.Add(new DataColumn("name", typeof(string)));

			//Create Fliplist from subdomains EDictionary
			foreach(SubDomainInfo site in subDomainInfoHashtable.Values)
			{
				DataRow dr = dt.NewRow();
				dr["metaid"] = site.MetaIndex;
				dr["name"] = site.Name;
				dt.Rows.Add(dr);
			}
			return dt.DefaultView;
		}
	}
	
	public class create_parkeddomains : W3SvcISPAdminPage
	{
		private ParkedDomainForm m_pdform;
		
		/// <summary>
		/// Wired to Load in InitializeComponent; the null check guards the case where child
		/// creation did not produce the form.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
				
				if (m_pdform != null)
					m_pdform.LoadForm();
			}
		}
		
		public override void RenderForm()
		{
			Html finalhtml = new Html();

			ArrayList pdhlist = _getpdhlist();

			// Without any site marked as a parked domain host there is nothing to choose from, so
			// the user is sent back to the list with a session error and the form is never built.
			if (pdhlist.Count == 0)
			{
				SetSessionErrorMessage(_("MSGID_WVH_370375C0"), new SDPException(_("MSGID_WVH_1AA8BB59"),_("MSGID_WVH_376CB30D")));
				Response.Redirect("list_parkeddomains.aspx");
			}

			m_pdform = new ParkedDomainForm(pdhlist);
			m_pdform.Title = _("MSGID_WVH_19E25C30");

			// Set the Current ASP.Net Page Name for Help Id Mapping 
			Globals.PageNameValue = _("MSGID_WVH_19E25C30");
			
			m_pdform.Mode = FormTableMode.create;
			HelpId = "wvh_adding_a_parked_domain";			

			m_pdform.Command += new System.Web.UI.WebControls.CommandEventHandler(Form_Action_Handler);
			
			finalhtml += m_pdform;
			SetHtml(finalhtml);
		}

		/// <summary>
		/// Collects the names of sites that have a w3svc component whose config has UseAsPDH set to
		/// true, and returns them sorted. A name is added once per matching service, so a site with
		/// two such services appears twice.
		/// </summary>
		private ArrayList _getpdhlist()
		{
			ArrayList pdhlist = new ArrayList();

			SiteInfoList result = this.ProvEngine.GetSiteInfoList(null, true);
			foreach (SiteInfo site in result.sites)
			{
				SiteData sitedata = site.Site;
				foreach (VirtualServiceInfo service in site.Services)
				{
					VirtualServiceComponentData[] componentsList = service.VirtualServiceComponents;
					for (int i = 0; i < componentsList.Length; ++i)
					{
						if (componentsList[i].Name == "w3svc")
						{
							EDictionary config = componentsList[i].config;
							try
							{
								// If the value is missing or not a bool, the cast throws and the
								// empty catch skips that component.
								if ((bool)config["UseAsPDH"])
								{
									//this virtual service should be inserted in the pdh list
									pdhlist.Add(sitedata.Name);
								}
							}
							catch { }
							// Only the first component named w3svc in each service is checked.
							break;
						}
					}
					
				}
			}			

			pdhlist.Sort();
			return pdhlist;
		}

		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel" :
					Response.Redirect("list_parkeddomains.aspx");
					break;
				case "add" :
					if (Page.IsValid) 
					{
						try
						{
							CreateParkedDomain();
							Response.Redirect("list_parkeddomains.aspx");
						}
						catch (DuplicateHostHeaderException ex)
						{
							// Show error message and return
							SetErrorMessage(ex.Message);
						}
						catch(Exception ex)
						{
							// Other errors. Show generic message and return
							Exception tx = ex;
							// Walks to the innermost exception. For example, a wrapper around an
							// IO error around an access error ends on the access error, and only
							// that message is shown.
							for (; tx != null && (tx.InnerException != null); tx = tx.InnerException){};
							string smsg = (tx == null) ? "" : Helper.GetLocalizedMessage(tx);
 							string msg = string.Format(_("MSGID_WVH_2A590F78"), smsg);
							SetErrorMessage(msg);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Returns the Server config value of the first WebHosting service on the site whose name
		/// matches pdhname, or an empty string if no such site or service exists.
		/// </summary>
		private string getpdhserver(string pdhname)
		{
			string pdhserver = "";

			SiteInfoList result = this.ProvEngine.GetSiteInfoList(null, true);
			foreach (SiteInfo site in result.sites)
			{
				SiteData sitedata = site.Site;
				foreach (VirtualServiceInfo service in site.Services)
				{
					if (sitedata.Name == pdhname)
					{
						if (service.Name == "WebHosting")
						{
							pdhserver = (string)service.VirtualService.config["Server"];
							return pdhserver;
						}
					}
				}
					
			}			

			return pdhserver;
		}				

		/// <summary>
		/// The host server is looked up from the chosen site name, and the parked domain is then
		/// added under the current working domain.
		/// </summary>
		private void CreateParkedDomain()
		{
			IDictionary data = m_pdform.GetData();
			string server = getpdhserver((string)data["pdhname"]);
			
			SCBackend.AddParkedDomain(server, 
				(string)data["pdhname"], 
				(string)data["name"], 
            	Globals.WorkingDomain );

		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
	
	/// <summary>
	/// Summary description for w3svc_user_overview.
	/// </summary>
	public class w3svc_user_overview : W3svcUserAdminPage
	{
		private UserAdminForms m_UserOverviewForm;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();

				W3SvcVSCUConfig config = VSCUBackend.Config;

				// The overview shows the site URL as a link that opens in a new window, using the
				// same URL as both target and text.
				m_UserOverviewForm.LoadData("<a href=" + config.URL + " target=new><u>" + config.URL + "</u></a>");
			}
		}

		public override void RenderForm()
		{
			Html finalhtml = new Html();
			
			m_UserOverviewForm = new UserAdminForms();
			m_UserOverviewForm.Title = _("MSGID_WVH_1FBE414F");

			// Set the Current ASP.Net Page Name for Help Id Mapping 
			Globals.PageNameValue = _("MSGID_WVH_1FBE414F");
			
			m_UserOverviewForm.Mode = FormTableMode.view;
			HelpId = "wvh_about_iis_web_service";

			// View mode with no buttons, so the page is read-only.
			m_UserOverviewForm.HasButtons = false; 

			finalhtml += m_UserOverviewForm;
			SetHtml(finalhtml);
		}			
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID="w3svc_user_overview_page";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

	public class w3svc_ssl_view : W3svcOrgAdminPage
	{
		private SSLViewForm m_SSLForm;
		private	bool	fromAssign = false;
		
		protected override void ReadQueryString()
		{
			base.ReadQueryString();
			//This file is called from 3 pages (install SSL , view SSL , assign SSL)
			//so check if it is called from assign SSL
			string fromAssignvalue = Request["fromassign"];
			// Only the exact value "1" marks a call from the assign page; any other value or no
			// value keeps the default of false.
			if(null != fromAssignvalue)
			{
				if(fromAssignvalue == "1")
				{
					fromAssign = true;
				}
			}

		}
				
		protected bool RequireSSLFlag
		{
			get
			{
				// Convert.ToBoolean returns false for a missing entry, so the flag reads false
				// before OnLoad has stored anything.
				return Convert.ToBoolean(ViewState["RequireSSLFlag"]);
			}
			set
			{
				ViewState["RequireSSLFlag"] = value;
			}
		}

		protected W3SVCSSLCertificate CertProps
		{
			get
			{
				return ViewState["CertProps"] as W3SVCSSLCertificate;
			}
			set
			{
				ViewState["CertProps"] = value;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!Page.IsPostBack)
			{
				try
				{
					RequireSSLFlag = VSCBackend.GetRequiresSSLFlag();
				}
				catch (Exception ex)
				{
					SetErrorMessage(_("MSGID_WVH_35886964"), ex);
				}
				try
				{
					//This file is called from 3 pages (install SSL , view SSL , assign SSL)
					//so check if it is called from the ssl_assign file if so then store the cerificates in a session object
					//as in the assign page they are not stored in the metabase.

					if ( fromAssign == true )
					{
						// Certificates coming from the assign page are read from the session under
						// "view" instead of from the backend.
						CertProps = (W3SVCSSLCertificate) Context.Session["view"];
					}
					else
					{
					CertProps = VSCBackend.SSLGetSiteCertInfo();
					}
				}
				catch 
				{
					// Any failure, including a session value of the wrong type, leaves the page
					// without certificate data.
					CertProps = null;
				}
				// Add both rows in the form by explicit call to page load
				EnsureChildControls();
				try
				{
					m_SSLForm.LoadForm();
				}
				catch(Exception ex)
				{
					SetErrorMessage(_("MSGID_WVH_35886964"), ex);
				}
			}
			return;
		}

		public override void RenderForm()
		{
			// Set Toolbar for Resseller/Organization/Domain level
			SetDiveInToolbar(new SSLSingularToolbar());


			Html finalhtml = new Html();

			m_SSLForm = new SSLViewForm();
			
			// Assign required props #14182
			m_SSLForm.CertProps = CertProps;
			m_SSLForm.RequiresSSL = RequireSSLFlag;			

			m_SSLForm.Title = _("MSGID_WVH_1014721E");
			
			// Set the Current ASP.Net Page Name for Help Id Mapping 
			Globals.PageNameValue = _("MSGID_WVH_1014721E");

			m_SSLForm.Mode = FormTableMode.view;
			HelpId = "iis_view_ssl_requests";			

			finalhtml += m_SSLForm;
			SetHtml(finalhtml);
		}
	}

	/// <summary>
	/// Summary description for W3SvcISPConfigureForm.
	/// </summary>
	public class W3SvcISPConfigureForm : FormTable
	{
		public W3SvcISPConfigureForm()
		{
			// Default Constructuor 
			// Required for Databinding and enumeration
		}

		protected override void OnInit(EventArgs e)
		{
			// A required numeric field for the sampling interval, shown with an hours suffix.
			NumericRow ServerSamplingInterval	= new NumericRow("ServerSamplingInterval", _("MSGID_WVH_382C8D47"));
			ServerSamplingInterval.ExtraRightColumnText = " Hrs";
			ServerSamplingInterval.Required = true;

			Rows.Add(new SubtitleRow((_("MSGID_WVH_5EEFCB3"))));
			Rows.Add(ServerSamplingInterval);
			HasButtons = true; 
		}

		/// <summary>
		/// Replaces all rows with a single read-only status row showing msg and hides the buttons,
		/// so the form can no longer be submitted.
		/// </summary>
		public void	SetErrorMessage(string msg)
		{
			HasButtons	= false;
			Rows		= new FormTableRowCollection();

			TextBoxRow StatusBar	= new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			StatusBar.EditStyle		= FormTableRowStyle.Readonly;
			
			SortedList statusList	= new SortedList();
			statusList.Add("StatusBar", msg);

			Rows.Add(StatusBar);
			SetFormProperties(statusList);
		}

		/// <summary>
		/// Fills the sampling interval from the given configuration. On any error it hides the
		/// buttons and throws again, so the caller decides how to report it.
		/// </summary>
		public void LoadForm(W3SvcSCIConfig Data)
		{
			try 
			{
				SortedList ISPConfigList = new SortedList();


				ISPConfigList.Add("ServerSamplingInterval", Data.ServerSamplingInterval);
				HasButtons = true; 

				SetFormProperties(ISPConfigList);
			}
			catch(Exception e)
			{
				HasButtons = false;
				throw e;
			}
		}
	}
}
