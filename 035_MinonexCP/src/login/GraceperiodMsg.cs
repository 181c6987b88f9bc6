/*
 * Shows a grace-period notice page and routes the user onward based on which of its commands they
 * click. The constructor registers the branding and default-skin stylesheets. RenderForm creates
 * the GracePeriodInfo control and hooks its Command event to OnClick. Page_Load fills that control
 * with data on the first request only.
 */
namespace Minonex.CP.login
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    
    using Minonex.Lib.UI;

    using Minonex.CP.Lib;
    using Minonex.CP.ispadmin.appliance;
    using Minonex.WVH;

    public class GraceperiodMsg : BaseWebForm
    {
		/// <summary>
		/// Assigned only in RenderForm, so it stays null until the form has been rendered.
		/// </summary>
		private GracePeriodInfo gracePeriodPhase;

        public GraceperiodMsg()
        {
            //Register the branding CSS
            CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
            CssFiles.Add(Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                // Builds the child controls first, because LoadData below needs gracePeriodPhase
                // to already exist.
                EnsureChildControls();
				gracePeriodPhase.LoadData();
            }
        }

        public override void RenderForm()
        {
            Html html = new Html();
            gracePeriodPhase = new GracePeriodInfo();
            gracePeriodPhase.Command += new CommandEventHandler(OnClick);
            html += gracePeriodPhase;
            SetHtml(html);
        }
        private void OnClick(object sender, CommandEventArgs e)
        {
            //If the user is siteadmin redirect to License Key page to enter
            //the license key.
            try
            {
                // The cast fails if the current engine does not implement ILogin, and the catch
                // below then sends the user to Login.aspx.
                LoginRole role = ((ILogin)ConnectionManager.CurrentProvEngine()).Login.role;
			
                switch (e.CommandName)
                {
                    case "continue": 
                        Session["gracePeriod"] = "true";
                        // Passing false means the redirect does not throw ThreadAbortException, so
                        // a normal redirect is never caught and replaced by the Login redirect.
                        Response.Redirect(Globals.ApplicationPath,false);
                        break;

                    case "licensekey" :
                        // Only the Session assignment depends on the role. Every role is still
                        // redirected to the license-key page.
                        if (role == LoginRole.siteAdmin)
                            Session["gracePeriod"] = "true";
                        Response.Redirect("InvalidLicenseKey.aspx?messageId=MSGID_350B2617", false);
                        break;
                }
            }
            catch(Exception)
            {
				// Passing true here ends the response at once.
				Response.Redirect("Login.aspx", true);
			}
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
