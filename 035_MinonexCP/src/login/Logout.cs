namespace Minonex.CP.login {
    using System;
    using System.Web;
    using System.Web.UI.WebControls;

    using Minonex.CP;
    using Minonex.Lib;
    using Minonex.Lib.UI;
    using Minonex.CP.Lib;

    public class Logout : System.Web.UI.Page   {
        void Page_Load(Object sender, EventArgs e)
        {
            if (ConnectionManager.IsStackEmpty) {
                ConnectionManager.Logout();
                System.Web.Security.FormsAuthentication.SignOut();
                Response.Redirect(Globals.LoginPath, false);	/* redirect to login screen */
                return;
            }
            BrandingHelper bh = BrandingHelper.getInstance();
            bh. deleteUserBrandingFile();

            ConnectionManager.CurrentProvEngine();
            string destUrl = Globals.AutoLoginReturnUrl;

            ConnectionManager.Logout();

            if (ConnectionManager.IsStackEmpty) {
                System.Web.Security.FormsAuthentication.SignOut();
                Response.Redirect(Globals.ApplicationPath, false);	/* redirect to login screen */
                return;
            }
            if (destUrl != null) {
                string destPath = Globals.CurrentRootPath 
                                   + "?DestUrl=" + HtmlUtil.UrlEncode(destUrl);
                Response.Redirect(destPath, false);
                return;
            }
            Response.Redirect(Globals.CurrentRootPath, false);
        }

        #region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.PreRender += new EventHandler(this.Page_Load);
		}
        #endregion
        
    }
}
