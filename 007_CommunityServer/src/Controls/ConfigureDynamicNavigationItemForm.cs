using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Form shown inside a modal frame that edits one navigation link. Title, URL and save button
    /// must resolve to controls, while the roles box is optional and every use of it checks for
    /// null.
    /// </summary>
    public class ConfigureDynamicNavigationItemForm : WrappedFormBase
    {
        /// <summary>
        /// Gets or sets the title control id.
        /// </summary>
        /// <value>The title control id.</value>
        public string TitleTextBoxId
        {
            get { return (string) ViewState["TitleTextBoxId"] ?? string.Empty; }
            set { ViewState["TitleTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the URL control id.
        /// </summary>
        /// <value>The URL control id.</value>
        public string UrlTextBoxId
        {
            get { return (string) ViewState["UrlTextBoxId"] ?? string.Empty; }
            set { ViewState["UrlTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the roles control id.
        /// </summary>
        /// <value>The roles control id.</value>
        public string RolesTextBoxId
        {
            get { return (string) ViewState["RolesTextBoxId"] ?? string.Empty; }
            set { ViewState["RolesTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the save button control id.
        /// </summary>
        /// <value>The save button control id.</value>
        public string SaveButtonId
        {
            get { return (string) ViewState["SaveButtonId"] ?? string.Empty; }
            set { ViewState["SaveButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the title control.
        /// </summary>
        /// <value>The title control.</value>
        private TextBox TitleTextBox;

        /// <summary>
        /// Gets or sets the URL control.
        /// </summary>
        /// <value>The URL control.</value>
        private TextBox UrlTextBox;

        /// <summary>
        /// Gets or sets the Roles control.
        /// </summary>
        /// <value>The Roles control.</value>
        private TextBox RolesTextBox;

        /// <summary>
        /// Gets or sets the save button control.
        /// </summary>
        /// <value>The save button control.</value>
        private IButton SaveButton;

        /// <summary>
        /// Attaches the child controls.
        /// </summary>
        protected override void AttachChildControls()
        {
            // Controls are looked up by the configured ids. A wrong id or a control of the wrong
            // type yields null here rather than an exception.
            TitleTextBox = CSControlUtility.Instance().FindControl(this, TitleTextBoxId) as TextBox;
            SaveButton = CSControlUtility.Instance().FindButtonControl(this, SaveButtonId);
            UrlTextBox = CSControlUtility.Instance().FindControl(this, UrlTextBoxId) as TextBox;
            RolesTextBox = CSControlUtility.Instance().FindControl(this, RolesTextBoxId) as TextBox;

            // RolesTextBox is left out on purpose, since a form without a roles box is allowed and
            // falls back to "Everyone" on save.
            if (TitleTextBox == null || SaveButton == null || UrlTextBox == null)
                throw new InvalidOperationException("TitleTextBoxId, UrlTextBoxId and SaveButtonId must be valid controls to render a ConfigureDynamicNavigationItemForm");

            SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        /// <summary>
        /// Data binds the control tree.
        /// </summary>
        public override void DataBind()
        {
            // Base binding runs first so the text boxes exist before the query string values are
            // written into them.
            base.DataBind();

            //format: <title>=<url>=<roles>
            //we are splitting this way, because = is an invalid url character,
            //and thus will be encoded and unambiguous with the NavigationItem format
            if (!Page.IsPostBack)
            {
                string NavigationItems = Page.Request.QueryString["NavigationItem"];
                if (!string.IsNullOrEmpty(NavigationItems))
                {
                    // Split on '=' works because the parts arrive URL-encoded, so any '=' inside a
                    // value appears as "%3D". For example "Home=%2Fdefault.aspx=Everyone" gives
                    // three parts.
                    string[] NavigationItemParts = NavigationItems.Split('=');
                    // Any value that does not split into exactly three parts is ignored and the
                    // boxes stay empty.
                    if (NavigationItemParts.Length == 3)
                    {
                        TitleTextBox.Text = Globals.UrlDecode(NavigationItemParts[0]);
                        UrlTextBox.Text = Globals.UrlDecode(NavigationItemParts[1]);
                        if (RolesTextBox != null)
                            RolesTextBox.Text = Globals.UrlDecode(NavigationItemParts[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the SaveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Both the form's own check and page validation must pass. Page validation is only
            // consulted when the button triggers it.
            if (!IsValid()
                || (SaveButton.CausesValidation && !Page.IsValid))
                return;

            // Hands the values to the parent window's callback and then closes the modal. Each
            // step is guarded so the script does nothing when the page is not hosted in that
            // parent.
            CSControlUtility.Instance().RegisterStartupScript(
                this,
                typeof(ConfigureContentFragmentForm),
                "updateparentstate",
                string.Format(
                    @"if (window.parent && window.parent.DynamicNavigation_Callback) {{ window.parent.DynamicNavigation_Callback('{0}','{1}','{2}'); }}; if (window.parent && window.parent.Valbeto_Modal) {{ window.parent.Valbeto_Modal.Close(); }};",
                    JavaScript.Encode(TitleTextBox.Text),
                    JavaScript.Encode(UrlTextBox.Text),
                    JavaScript.Encode((RolesTextBox == null || string.IsNullOrEmpty(RolesTextBox.Text.Trim())) ? "Everyone" : RolesTextBox.Text)
                ),
                true);
        }
    }
}
