using Minonex.CP.Lib;
using System;
using System.Web.UI;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin
{
	/// <summary>
	/// Summary description for _default.	
	/// </summary>
	public class _default : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string url = "/shortcuts.aspx";                           
			UriBuilder cpural = new UriBuilder(Request.Url);
			// The scheme, host, port and query string of this request are kept. Only the path is
			// replaced with OrgAdminPath followed by /shortcuts.aspx.
			cpural.Path = Globals.OrgAdminPath + url;
	
			// Passing true ends the response here, so nothing after this runs.
			Response.Redirect(cpural.Uri.ToString(), true);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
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
		#endregion
	}
}
