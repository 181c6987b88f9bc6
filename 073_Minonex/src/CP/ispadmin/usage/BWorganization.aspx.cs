using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Minonex.CP.ispadmin.usage {
	/// <summary>
	/// Lists hosted sites with links to their overview and to bandwidth collection.
	/// </summary>
	public class BWorganization : ServicePage
	{
		#region webcontrols
		protected BandwidthMonitoringToolbar toolbar;
		#endregion // webcontrols

		#region Event handlers

		private void Page_Load(object sender, System.EventArgs e) {
			// Clears any role selection left in the session from an earlier page.
			Session["selectedRoleId"] = "";
		}

		#endregion

		//Render Page
		public override void RenderForm() 
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			toolbar = new BandwidthMonitoringToolbar (Minonex.Lib.UI.IEToolbar.Position.Top);
			SetDiveInToolbar (toolbar);
            SitesUsageList sitesList = new SitesUsageList();
			HelpId="wvh_collecting_bandwidth_information_for_an_organization";
			sitesList.DataSource = new Minonex.CP.usage.sites.SitesListData();
			sitesList.Command+=new CommandEventHandler(ActionHandler);
            html+=sitesList;
			this.SetHtml(html);
		}

		public void ActionHandler(object sender, CommandEventArgs e) 
		{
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
