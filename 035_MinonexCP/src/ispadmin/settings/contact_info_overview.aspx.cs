namespace Minonex.CP.ispadmin.settings
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.Lib.UI.FormTable;
    using Minonex.Lib.UI.I18N;


    using Minonex.WVH;
    using Minonex.CP.Lib;
    using Minonex.CP.ispadmin.reseller;

    /// <summary>
    /// This page gets the information about the Contact Information in which mandatory for validating
    /// password hints.
    /// </summary>
	public class contact_info_overview : ISPAdminPage{
		private	EditResellerContactInfoForm	_reseller_form;

        private void Page_Load(object sender, System.EventArgs e) {
            if (!IsPostBack)
            {
                EnsureChildControls();

                ResellerInfo resellerInfo = (ProvEngine as IProvEngine).GetResellerInfo(new OUKey(Globals.WorkingDomain));
                _reseller_form.LoadForm(resellerInfo);
            }
        }

        public override void RenderForm() {
            Html  canvas = new Html();
            HelpId = "contact_information_page";

            _reseller_form				=	new EditResellerContactInfoForm();
            _reseller_form.Mode			=	FormTableMode.Edit;
            _reseller_form.HasButtons	=	true;
            _reseller_form.Cancel       =   false;
            _reseller_form.Command		+=	new CommandEventHandler(Form_Action_Handler);

            canvas					+= _reseller_form;
            SetHtml(canvas);
        }

        private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            switch ( e.CommandName )
            {
                case "edit":
                    Response.Redirect("contact_info_edit.aspx", false);
                    break;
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion			
	}
}
