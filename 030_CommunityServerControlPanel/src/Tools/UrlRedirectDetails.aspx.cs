/*
 * Read-only details page for one URL redirect: on every load, postbacks included, it reads UrlID
 * from the query string (0 if absent), fetches that redirect from the common data provider and
 * copies its ID, URL, description, impression count and tiny URL into the page's controls.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Tools
{
	public class UrlRedirectDetails : BaseToolsPage
	{
		protected Label UrlID;
		protected Label Url;
		protected Label Description;
		protected Label Impressions;
        protected TextBox TinyUrl;
	    private UrlRedirect urlRedirect;
		
		/// <summary>
		/// Page_Load is attached here, before base.OnInit runs.
		/// </summary>
		private void InitializeComponent() 
		{
			Load += new EventHandler(Page_Load);
		}
		
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
            CSContext context = CSContext.Current;
            int urlRedirectId = context.GetIntFromQueryString("UrlID", 0);

			Head.AddTitle("Url Redirect", Context);
            urlRedirect = CommonDataProvider.Instance().GetUrlRedirect(urlRedirectId);

			// Bind reads the urlRedirect field assigned just above, so it must run after the
			// fetch.
			Bind();
		}

		private void Bind()
		{
		    UrlID.Text = urlRedirect.ID.ToString();
		    Url.Text = urlRedirect.Url;
		    Description.Text = urlRedirect.Description;
		    Impressions.Text = urlRedirect.Impressions.ToString();
		    TinyUrl.Text = urlRedirect.TinyUrl;
		}
	}
}
