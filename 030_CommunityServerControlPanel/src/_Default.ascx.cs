/*
 * Page for entering license text. OnInit disables response caching and runs Authorize before
 * wiring handlers, so unauthenticated users are sent to login first. The update button passes the
 * text to Licensing.UpdateLicense.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Valbeto.Registration;
using CommunityServer.Configuration;
using CommunityServer.Components;
using CommunityServerWeb.ControlPanel;
using CommunityServer.ControlPanel;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;

namespace CommunityServer.ControlPanel
{
	public class _Default2 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox LicenseText;
		protected System.Web.UI.WebControls.Button UpdateButton;
		protected Label Status;
		
		protected CommunityServer.ControlPanel.Controls.PanelTabControl PanelTabControl1;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		#region Web Form Designer generated code
		/// <summary>
		/// Virtual so derived pages can add checks; Response.Redirect(string) ends the response
		/// here.
		/// </summary>
		protected virtual void Authorize()
		{
			// Check if user has backend access. If not, redir to login page.
			CSContext context = CSContext.Current;

			if ( ! context.IsAuthenticated )
				this.Response.Redirect(Globals.GetSiteUrls().Login);
		}




		protected override void OnInit(EventArgs e)
		{
			Response.Cache.SetCacheability (HttpCacheability.NoCache);

			Authorize();
			InitializeComponent();
			
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.UpdateButton.Click += new System.EventHandler(this.UpdateButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void UpdateButton_Click(object sender, System.EventArgs e)
		{
			// Only CSException is caught. Success clears the box and shows green text; failure
			// shows the exception text in red.
			try
			{
                Licensing.UpdateLicense(this.LicenseText.Text);
				this.Status.Text = "License has been added!";
				this.Status.ForeColor = Color.Green;
				LicenseText.Text = string.Empty;
			}
			catch (CSException ex)
			{
				this.Status.Text = "Exception occurred while processing:<br/>" + ex.ToString();
				this.Status.ForeColor = Color.Red;
			} 
		}
		
	}
}
