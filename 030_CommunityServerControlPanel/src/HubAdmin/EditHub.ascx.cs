/*
 * Hub edit page that formats the hub URL pattern with a "???" placeholder for the application key
 * and splits it into prefix and suffix literals shown around the key. The refresh script is
 * registered only on first load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;
using CommunityServerWeb.ControlPanel;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;

namespace CommunityServer.ControlPanel.HubAdmin
{
	public class EditHub : BaseHubAdminPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string appKeyUrl = Globals.GetSiteUrls().UrlData.FormatUrl("hub_application", "???");
			
			// A trailing "/default.aspx" in any case is dropped; e.g. "/hubs/???/default.aspx"
			// becomes "/hubs/???", giving prefix "/hubs/" and an empty suffix.
			if (appKeyUrl.ToLower().EndsWith("/default.aspx"))
				appKeyUrl = appKeyUrl.Substring(0, appKeyUrl.Length - "/default.aspx".Length);
			
			int index = appKeyUrl.IndexOf("???");

			// Without the placeholder, both literals keep their markup values.
			if (index > -1)
			{
				Literal appKeyPrefix = (Literal)CSControlUtility.Instance().FindControl(this, "AppKeyUrlPrefix");
				appKeyPrefix.Text = appKeyUrl.Substring(0, index);
				Literal appKeySuffix = (Literal)CSControlUtility.Instance().FindControl(this, "AppKeyUrlSuffix");
				appKeySuffix.Text = appKeyUrl.Substring(index + "???".Length);
			}

		if( !Page.IsPostBack )
			{
				JavaScript.RegisterRefresh(this);
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

	}
}
