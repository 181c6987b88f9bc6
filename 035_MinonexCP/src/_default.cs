using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using Minonex.Lib;
using Minonex.Lib.UI;

namespace Minonex.CP
{
	/// <summary>Simple page whose sole purpose is to redirect the user based on his role.</summary>
	public class _default : Page
	{
		private void Page_Load( object sender, System.EventArgs e )
		{
			System.Security.Principal.IPrincipal localIPrincipal = Context.User;

			if( localIPrincipal.IsInRole("ispadmin") )
				Response.Redirect("ispadmin/");

			if( localIPrincipal.IsInRole("reseller") )
				Response.Redirect("ispadmin/");

			if( localIPrincipal.IsInRole("siteadmin") )
				Response.Redirect("siteadmin/");

			if( localIPrincipal.IsInRole("useradmin") )
				Response.Redirect("useradmin/");
			LocalLog.Info("Redirecting to LOGIN");
			Response.Redirect("login/Login.aspx",false);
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
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
