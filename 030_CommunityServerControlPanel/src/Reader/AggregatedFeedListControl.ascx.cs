using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MetaBuilders.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Reader.Components;
using CommunityServer.Reader.Controls;
using ComponentArt.Web.UI;

namespace CommunityServer.ControlPanel.Reader
{
	/// <summary>
	///	  Lists the aggregated feeds.
	/// </summary>
	public class AggregatedFeedListControl : CommunityServer.ControlPanel.UI.BaseReaderGridControl
	{

		protected CommunityServer.Controls.Modal Modal1;
		protected ComponentArt.Web.UI.Grid Grid1;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton NewFeed;

		/// <summary>
		/// The grid is bound only on the first request; postbacks rely on the grid's own state.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				buildGrid();
			}
		}
		
		#region BuildGrid

		protected override void buildGrid()
		{
			ArrayList dt = Feeds.GetAggregatedFeeds();
									
			Grid1.DataSource = dt;
			Grid1.DataBind();
		}

		#endregion		
				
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
			

			this.NewFeed.Click += new System.EventHandler(this.NewFeed_Click);
		}
		#endregion
		#region Action Handler
		private void NewFeed_Click(object sender, System.EventArgs e)
		{
			// This is a relative URL, so the add page must be in the same folder as the page
			// hosting this control.
			Response.Redirect("AddAggregatedFeed.aspx");
		}
		#endregion


    }

}
