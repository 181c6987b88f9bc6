/*
 * Declares two page bases that hand out WebHostingVSCBackend instances, each made on first use and
 * reused for the rest of that page object. It also declares a page listing per-user disk usage.
 * That page's RenderForm creates its own backend, fetches the usage from it, wraps the result in
 * UserDiskUsageListData and puts a titled UserDiskUsageList on the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;
using Minonex.WVH;
using Minonex.WVH.Security;
using Minonex.Lib.DataBase;
using Minonex.Services.WebHosting.Frontend;
using Minonex.ResourceManager;


namespace Minonex.Services.WebHosting {
	public class WebHostingOrgAdminPage : Minonex.CP.siteadmin.SiteAdminPage {

		private WebHostingVSCBackend _VSCBackend = null;

		/// <summary>
		/// Created on first read and then reused, so every caller on the same page object shares
		/// one instance; the property is virtual, so a subclass can supply its own.
		/// </summary>
		protected virtual WebHostingVSCBackend VSCBackend {
			get {
				if (_VSCBackend == null) {
					_VSCBackend = new WebHostingVSCBackend ();
				}
				return _VSCBackend;
			}
		}

	} // WebHostingOrgAdminPage
} // namespace

namespace Minonex.Services.WebHosting {
	public class WebHostingUserAdminPage : Minonex.CP.siteadmin.VirtualServicePage {

		private WebHostingVSCBackend _VSCBackend = null;
		/// <summary>
		/// A second backend kept apart from _VSCBackend, so VSCUBackend and VSCBackend never return
		/// the same object unless a subclass overrides them.
		/// </summary>
		private WebHostingVSCBackend _VSCUBackend = null;

		protected virtual WebHostingVSCBackend VSCBackend {
			get {
				if (_VSCBackend == null) {
					_VSCBackend = new WebHostingVSCBackend ();
				}
				return _VSCBackend;
			}
		}
		protected virtual WebHostingVSCBackend VSCUBackend {
			get {
				if (_VSCUBackend == null) {
					_VSCUBackend = new WebHostingVSCBackend ();
				}
				return _VSCUBackend;
			}		
		}

	} // WebHostingUserAdminPage
} // namespace

namespace Minonex.Services.WebHosting {
	public class listUserDiskUsage : Minonex.CP.siteadmin.VirtualServicePage
	{
		
		private UserDiskUsageList m_UserDiskUsageList;

		private void Page_Load(object sender, System.EventArgs e) 
		{
			if (!Page.IsPostBack) 
			{
				// Child controls are ensured only on the first request.
				this.EnsureChildControls();
			}
		}
		public override void RenderForm() 
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();  
			m_UserDiskUsageList = new UserDiskUsageList(); 
			// This page makes its own backend for each render and does not use the lazy properties
			// of the base classes above.
			WebHostingVSCBackend  _ServiceBackend= new WebHostingVSCBackend();
			m_UserDiskUsageList.DataSource = new UserDiskUsageListData(_ServiceBackend.GetUserDiskUsage());
			m_UserDiskUsageList.Title = _("MSGID_WVH_1BF4485C");
			HelpId = "wvh_viewing_user_disk_usage";
			html += m_UserDiskUsageList;
			this.SetHtml(html);
		} // RenderForm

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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	} // class listUserDiskUsage
} // namespace Minonex.Services.WebHosting
