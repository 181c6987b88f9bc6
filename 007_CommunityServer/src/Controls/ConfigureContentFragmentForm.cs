/*
 * Edits the settings of one configurable content fragment inside a child window and returns the
 * serialized settings to the parent page through a hidden field. On the first request with a
 * ContentFragmentId, DataBind hides the form and emits a script. After a delay, that script copies
 * the parent's stored configuration into the hidden field and posts back with "reloaddata".
 * RaisePostBackEvent then loads that string into the fragment and refreshes the form. Later binds
 * deserialize the hidden field into the fragment and bind the configuration form. The save handler
 * commits the form, serializes it back into the hidden field and asks the parent to close the
 * dialog with that value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ConfigureContentFragmentForm : WrappedFormBase, System.Web.UI.IPostBackEventHandler
	{

        /// <summary>
        /// Located by ID in AttachChildControls. The configuration form and save button are
        /// required, while the name and description text controls may be absent and are then
        /// skipped.
        /// </summary>
        private ConfigurationForm ContentFragmentConfigurationForm;
        private IButton SaveButton;
        private IText ContentFragmentNameText;
        private IText ContentFragmentDescriptionText;
        /// <summary>
        /// Carries the serialized fragment configuration between the parent window, postbacks and
        /// the save step. It is created with the fixed ID "state" in CreateChildControls.
        /// </summary>
        private HtmlInputHidden ConfigurationDataInputHidden;

        /// <summary>
        /// Cached fragment, filled lazily by the DataSource getter or explicitly by its setter.
        /// </summary>
        private ConfigurableContentFragmentBase _contentFragment = null;


        #region Properties

        /// <summary>
        /// Gets or sets the control id to utilize to store the content fragment name text
        /// </summary>
        public string ContentFragmentNameTextId
        {
            get { return (string)ViewState["ContentFragmentNameTextId"] ?? string.Empty; }
            set { ViewState["ContentFragmentNameTextId"] = value; }
        }

        /// <summary>
        /// Gets or sets the control id to utilize to store the content fragment description text
        /// </summary>
        public string ContentFragmentDescriptionTextId
        {
            get { return (string)ViewState["ContentFragmentDescriptionTextId"] ?? string.Empty; }
            set { ViewState["ContentFragmentDescriptionTextId"] = value; }
        }

        /// <summary>
        /// Gets or sets the control id to utilize generating the configuration form for the content fragment
        /// </summary>
        public string ContentFragmentConfigurationFormId
        {
            get { return (string) ViewState["ContentFragmentConfigurationFormId"] ?? string.Empty; }
            set { ViewState["ContentFragmentConfigurationFormId"] = value; }
        }

        /// <summary>
        /// Gets or sets the control id to utilize for the save button
        /// </summary>
        public string SaveButtonId
        {
            get { return (string) ViewState["SaveButtonId"] ?? string.Empty; }
            set { ViewState["SaveButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Builds a new fragment from the "type" query value only when none is cached. If
                // the result is not a ConfigurableContentFragmentBase it stays null, and the
                // lookup runs again on the next read.
                if(_contentFragment == null && Page.Request.QueryString["type"] != null)
                    _contentFragment = ContentFragments.GetNewContentFragment(Page.Request.QueryString["type"]) as ConfigurableContentFragmentBase;

                return _contentFragment;
            }
            set
            {
                // Null and every other type fall through to the exception, so the cache cannot be
                // cleared through this setter.
                if(value is ConfigurableContentFragmentBase)
                {
                    _contentFragment = value as ConfigurableContentFragmentBase;

                    return;
                }

                throw new InvalidCastException("DataSource must be a valid ConfigurableContentFragmentBase object");
            }
        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Creates child controls dynamically according to the control state.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Created after the base children, so its posted value under the stable "state" ID is
            // available to DataBind and RaisePostBackEvent.
            ConfigurationDataInputHidden = new HtmlInputHidden();
            ConfigurationDataInputHidden.ID = "state";
            Controls.Add(ConfigurationDataInputHidden);
        }

        /// <summary>
        /// Controls utilized ValidationGroups must be the first child control(s) in the controls collection. All other controls will be inserted before these, due to the "dialog" nature of the CommunityServer.Controls.BalloonBox() form
        /// </summary>
        protected override void AddPropertyControls()
        {
            base.AddPropertyControls();

            // Adds the hidden field again after the base property controls so it sits after them
            // in the collection. This is skipped when child creation has not produced it yet.
            if(ConfigurationDataInputHidden != null)
                Controls.Add(ConfigurationDataInputHidden);
        }

        /// <summary>
        /// Attaches child controls to events, etc.
        /// </summary>
        protected override void AttachChildControls()
        {
            ContentFragmentConfigurationForm = CSControlUtility.Instance().FindControl(this, this.ContentFragmentConfigurationFormId) as ConfigurationForm;
            SaveButton = CSControlUtility.Instance().FindButtonControl(this, this.SaveButtonId);
            ContentFragmentNameText = CSControlUtility.Instance().FindTextControl(this, this.ContentFragmentNameTextId);
            ContentFragmentDescriptionText = CSControlUtility.Instance().FindTextControl(this, this.ContentFragmentDescriptionTextId);

            // Fails at attach time rather than with a null reference later in DataBind or the
            // click handler.
            if(ContentFragmentConfigurationForm == null || SaveButton == null)
                throw new InvalidOperationException("ContentFragmentConfigurationFormId and SaveButtonId must be valid controls to render a ConfigureContentFragmentForm");

            SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        /// <summary>
        /// Binds to the data provided
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            ConfigurableContentFragmentBase contentFragment = DataSource as ConfigurableContentFragmentBase;
            // With no fragment, for example a missing or unknown "type" query value, the whole
            // control is hidden and nothing else is bound.
            if(contentFragment == null)
            {
                AutomatedVisible = false;
                return;
            }

            // On the initial load for an existing fragment the configuration lives in the parent
            // window. The form stays hidden until the script fills the hidden field and triggers
            // the "reloaddata" postback handled by RaisePostBackEvent.
            if(!Page.IsPostBack && Page.Request["ContentFragmentId"] != null)
            {
                CSControlUtility.Instance().RegisterStartupScript(
                    this,
                    typeof(ConfigureContentFragmentForm),
                    "getparentstate",
                    string.Format(
                    @"function initialize{0} () {{ if (window.parent && window.parent.ContentFragments_GetConfiguration) {{ document.getElementById('{1}').value = window.parent.ContentFragments_GetConfiguration('{2}'); }} {3}; }}
window.setTimeout(initialize{0}, 499);
",
                    ClientID,
                    ConfigurationDataInputHidden.ClientID,
                    CommunityServer.Components.JavaScript.Encode(Page.Request["ContentFragmentId"]),
                    Page.ClientScript.GetPostBackEventReference(new PostBackOptions(this, "reloaddata"))
                    ), true);
                // Hiding the form and button prevents a save before the parent's configuration has
                // been loaded.
                ContentFragmentConfigurationForm.Visible = false;
                SaveButton.Visible = false;

                return;
            }

            ContentFragmentConfigurationForm.Visible = true;
            SaveButton.Visible = true;

            // On postbacks, and on loads without a ContentFragmentId, the hidden field is the
            // source of the fragment's settings. The form therefore shows what was last loaded or
            // saved.
            contentFragment.DeserializePropertyData(ConfigurationDataInputHidden.Value);
            ContentFragmentConfigurationForm.ConfigurationData = contentFragment;
            ContentFragmentConfigurationForm.DataBind();

            // Name and description are HTML-encoded because they are written as plain text into
            // the optional text controls.
            if(ContentFragmentNameText != null)
                ContentFragmentNameText.Text = Globals.HtmlEncode(contentFragment.FragmentName);

            if(ContentFragmentDescriptionText != null)
                ContentFragmentDescriptionText.Text = Globals.HtmlEncode(contentFragment.FragmentDescription);
        }

        #endregion

        #region Button Event Handlers

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Stops when the form's own check fails, or when the button validates and the page is
            // invalid. Because && binds tighter than ||, the page check applies only to buttons
            // that cause validation.
            if(!this.IsValid() || SaveButton.CausesValidation && !Page.IsValid)
                return;

            if(this.ContentFragmentConfigurationForm.ConfigurationData != null)
            {
                // The form's values are committed into the fragment first, so the serialized
                // string holds the edited settings.
                ContentFragmentConfigurationForm.Commit(false);

                ConfigurationDataInputHidden.Value = ((ConfigurableContentFragmentBase)ContentFragmentConfigurationForm.ConfigurationData).SerializePropertyData();

                // On the client, the script reads the freshly serialized value from the hidden
                // field. It passes that value to the parent window's modal close call when the
                // parent exposes one.
                CSControlUtility.Instance().RegisterStartupScript(
                    this,
                    typeof(ConfigureContentFragmentForm),
                    "updateparentstate",
                    string.Format(
                    @"if (window.parent && window.parent.Valbeto_Modal) {{ window.parent.Valbeto_Modal.Close(document.getElementById('{0}').value); }}",
                    ConfigurationDataInputHidden.ClientID
                    ), true);
            }
        }

        #endregion

        #region IPostBackEventHandler Members

        public void RaisePostBackEvent(string eventArgument)
        {
            // Only "reloaddata", the argument produced by the script registered in DataBind, is
            // handled; any other argument is ignored.
            if(eventArgument == "reloaddata")
            {
                ConfigurableContentFragmentBase contentFragment = DataSource as ConfigurableContentFragmentBase;
                if(contentFragment != null)
                {
                    // Makes sure the hidden field exists before its posted value is read.
                    EnsureChildControls();
                    contentFragment.DeserializePropertyData(ConfigurationDataInputHidden.Value);
                    ContentFragmentConfigurationForm.ReloadControlValuesFromConfigurationData();
                }
            }
        }

        #endregion
	}
}
