/*
 * Lets a mail user edit their auto responder. RenderForm creates the VacationMessageForm in edit
 * mode and routes its commands to Setup_AutoResponder, and on the first request Page_Load fills it
 * with the stored AutoResponder. Save maps the form into an AutoResponder and stores it, returning
 * to user administration on success or staying here with the localized error on failure; cancel
 * leaves without saving.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using I18N = Minonex.Lib.UI.I18N;


namespace Minonex.Services.mail
{

    public class SetupAutoResponder  : 
        mailsvcUserAdminPage
    {
        VacationMessageForm m_Form;

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // m_Form is assigned only in RenderForm, so that must have run by the time
                // LoadForm is called.
                EnsureChildControls();
                AutoResponder response = VSCUBackend.GetAutoResponder();
                // Loading only on the first request keeps a postback from replacing posted values
                // with stored ones.
                m_Form.LoadForm(response);
            }
        }
		/// <summary>
		/// Handler triggered when user clicks Save button
		/// </summary>
        void Setup_AutoResponder(object sender, CommandEventArgs e)
        {
            switch(e.CommandName)
            {
                case "save":
                    // mapAutoResponderData runs outside the try, so an exception it throws does
                    // not become an error message here.
                    AutoResponder response= m_Form.mapAutoResponderData();
                    try
                    { 
                        VSCUBackend.SetAutoResponder(response);
                        // Passing false keeps Redirect from throwing ThreadAbortException into the
                        // catch below.
                        Response.Redirect("/admin/useradmin",false);
                    }
                    catch(Exception ex)
                    {
                        SetErrorMessage(string.Format(_("MSGID_MAIL_3B51AE24"),I18N.Helper.GetLocalizedMessage(ex)));
                    }
                break;
                case "cancel":
                    Response.Redirect("/admin/useradmin",false);
                break;
            }
        }

        public override void RenderForm()
        {
            Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
            m_Form = new VacationMessageForm();
            m_Form.Title = _("MSGID_MAIL_1178AD39");
            m_Form.Mode = FormTableMode.Edit;
            m_Form.Command += new CommandEventHandler(this.Setup_AutoResponder);
            HelpId="wvh_Configuring_auto_responder";
            html += m_Form;
            SetHtml(html);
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
