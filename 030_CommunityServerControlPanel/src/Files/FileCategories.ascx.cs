using System;
using System.ComponentModel;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;

using ComponentArt.Web.UI;


using CommunityServer.Files.Components;
using CommunityServer.Files.Controls;

using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Files
{
	/// <summary>
	/// File category page; it only marks itself as not in edit mode.
	/// </summary>
	public class FileCategories : BaseFilesPage
	{
		#region Event Handlers

		private void Page_Load( object sender, System.EventArgs e )
		{
			// The base page reads this flag, so it is set on every load, postbacks included.
			IsInEdit = false;
		}


		#endregion

		#region Web Form Designer generated code
		protected override void OnInit( EventArgs e )
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit( e );
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler( this.Page_Load );

		}
		#endregion

	}
}
