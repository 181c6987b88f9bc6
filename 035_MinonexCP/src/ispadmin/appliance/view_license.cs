/*
 * Shows the appliance license to an ISP administrator in a read-only form. RenderForm builds the
 * form and its toolbar only when Globals.IsISP is true. On the first request only, Page_Load makes
 * sure child controls exist, reads the license from ProvEngine and loads it into the form. It also
 * drops the "gracePeriod" session entry once the license is out of its grace period.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP;
using Minonex.Lib.Web.WVH;
using Minonex.CP.UI;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.appliance
{
    public class view_license : ISPAdminPage
    {
        /// <summary>
        /// Assigned only in RenderForm, and only when Globals.IsISP is true.
        /// </summary>
        private ViewLicenseForm m_viewlicense;

        private void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
                License theLicense = ProvEngine.GetLicenseInformation();

				// The entry is only ever cleared here; while the license is still in its grace
				// period it stays as it is.
				if (theLicense.IsGracePeriod == false && Session["gracePeriod"] != null)
				{
					Session["gracePeriod"] = null;
				}

				
                m_viewlicense.LoadData(theLicense);			
            }
        }	

        public override void RenderForm()
        {
            if (Globals.IsISP)
            {
                Html el = new Html();
                m_viewlicense = new ViewLicenseForm();
                m_viewlicense.Mode = FormTable.FormTableMode.Normal;
                m_viewlicense.HasButtons = false;
                m_viewlicense.Title = _("MSGID_744511C");
                this.SetDiveInToolbar(new AddUpdateLicenseToolBar());
                HelpId = "appliance_view_license";
                el += m_viewlicense;
                SetHtml(el);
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
			this.ID = "Form1";
			this.Load += new System.EventHandler(this.Page_Load);
		}
        #endregion		
        
    }
}
