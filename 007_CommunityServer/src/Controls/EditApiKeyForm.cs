using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Edit form for an API key's name and enabled flag; the controls are found by the IDs given in
    /// the Id properties.
    /// </summary>
    public class EditApiKeyForm : WrappedFormBase
    {
        private TextBox NameTextBox;
        private IButton SaveButton;
        private CheckBox IsEnabledCheckBox;
        private ApiKey _apiKey = null;
        private Actions _successActions = null;


        /// <summary>
        /// Defines the actions to take when the API key is saved successfully
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue((string) null), System.ComponentModel.Description("Defines the actions to take when the user is logged in successfully"), PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
        {
            get
            {
                return _successActions;
            }
            set
            {
                if (_successActions != null)
                {
                    Controls.Remove(_successActions);
                }
                _successActions = value;
                if (_successActions != null)
                {
                    Controls.Add(_successActions);
                }
            }
        }



        /// <summary>
        /// Gets or sets the NameTextBoxId.
        /// </summary>
        /// <value>The id of the NameTextBox.</value>
        public string NameTextBoxId
        {
            get
            {
                return (string)ViewState["NameTextBoxId"] ?? string.Empty;
            }
            set
            {
                ViewState["NameTextBoxId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsEnabledCheckBoxId.
        /// </summary>
        /// <value>The id of the IsEnabledCheckBox.</value>
        public string IsEnabledCheckBoxId
        {
            get
            {
                return (string)ViewState["IsEnabledCheckBoxId"] ?? string.Empty;
            }
            set
            {
                ViewState["IsEnabledCheckBoxId"] = value;
            }
        }
        
        
        /// <summary>
        /// Gets or sets the SaveButtonId.
        /// </summary>
        /// <value>The id of the SaveButton.</value>
        public string SaveButtonId
        {
            get
            {
                return (string)ViewState["SaveButtonId"] ?? string.Empty;
            }
            set
            {
                ViewState["SaveButtonId"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the DataSource of the control. Rarely is this property set directly. By default (if not set manually), 
        /// the datasource is the current ApiKey for this control.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                if (_apiKey == null)
                {
                    _apiKey = CSControlUtility.Instance().GetCurrentApiKey(this);
                }

                return _apiKey;
            }

            set
            {
                if (value is ApiKey)
                {
                    _apiKey = value as ApiKey;
                }
                else
                {
                    throw new InvalidOperationException("DataSource must be ApiKey object in EditApiKeyForm");
                }
            }
        }


        /// <summary>
        /// Fields are filled only on the first request so posted edits are not overwritten on
        /// postback.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            if (!Page.IsPostBack)
            {
                ApiKey apiKey = DataSource as ApiKey;

                if (apiKey == null)
                {
                    this.AutomatedVisible = false;
                    return;
                }

                // The enabled checkbox is optional; the name box is required, as
                // AttachChildControls enforces.
                this.NameTextBox.Text = apiKey.Name;
                if (this.IsEnabledCheckBox != null)
                    this.IsEnabledCheckBox.Checked = apiKey.Enabled;
            }
        }


        /// <summary>
        /// Adds the property controls.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);
            base.AddPropertyControls();
        }


        /// <summary>
        /// Attaches the current object to the child controls as defined in the corresponding id properties.
        /// This allows the form to be laid out in whatever manner the implementing application desires as long
        /// as appropriate objects are assigned to the required properties.
        /// </summary>
        protected override void AttachChildControls()
        {
            this.NameTextBox = CSControlUtility.Instance().FindControl(this, this.NameTextBoxId) as TextBox;
            this.IsEnabledCheckBox = CSControlUtility.Instance().FindControl(this, this.IsEnabledCheckBoxId) as CheckBox;
            this.SaveButton = CSControlUtility.Instance().FindButtonControl(this, this.SaveButtonId);

            // A missing enabled checkbox is allowed and leaves Enabled unchanged on save.
            if (this.NameTextBox == null || this.SaveButton == null)
            {
                throw new InvalidOperationException("NameTextBoxId and SaveButtonId must be valid controls to render an ApiKeyForm");
            }

            this.SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Validation is checked only if the button triggers it.
            if (SaveButton.CausesValidation && !Page.IsValid)
            {
                return;
            }

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

            ApiKey apiKey = DataSource as ApiKey;
            // Markup is scrubbed from the name before it is stored.
            apiKey.Name = HtmlScrubber.Clean(NameTextBox.Text, true, true);

            if (this.IsEnabledCheckBox != null)
            {
                apiKey.Enabled = this.IsEnabledCheckBox.Checked;
            }

            ApiKeys.UpdateApiKey(apiKey);

            if (SuccessActions != null)
            {
                // Success actions run only after the update call returns; an exception from it
                // stops them.
                SuccessActions.Execute(this, apiKey);
            }
        }
    }
}
