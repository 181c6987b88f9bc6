using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Renders a form that allows users to configure a ConfigurableAddon object
    /// </summary>
    public class ConfigureAddonForm : WrappedFormBase, IPostBackEventHandler
    {
        #region Private Properties

        ConfigurationForm AddonConfigurationForm;
        IButton SaveButton;
        IButton RestoreDefaultsButton;
        IText ConfigurableAddonNameText;
        private HtmlInputHidden ConfigurationDataInputHidden;

        #endregion
        
        #region Public Properties
        /// <summary>
        /// Gets or sets the id of a Text control on the page that will contain the name of the current ConfigurableAddon.
        /// This will be set automatically to the addonname of the ConfigurableAddon object, if this property is set.
        /// </summary>
        public string ConfigurableAddonNameTextId
        {
            get { return ( ViewState[ "ConfigurableAddonNameTextId" ] == null ) ? String.Empty : ViewState[ "ConfigurableAddonNameTextId" ] as string; }
            set { ViewState[ "ConfigurableAddonNameTextId" ] = value; }
        }

        /// <summary>
        /// Gets or sets the Id of the ConfigurationForm control that will be used to display the contents of the ConfigurableAddon
        /// </summary>
        public string AddonConfigurationFormId
        {
            get { return ( ViewState[ "AddonConfigurationFormId" ] == null ) ? String.Empty : ViewState[ "AddonConfigurationFormId" ] as string; }
            set { ViewState[ "AddonConfigurationFormId" ] = value; }
        }
        /// <summary>
        /// Gets or sets the Id of the Button control that will be used to save the ConfigurationData object specified by DataSource
        /// </summary>
        public string SaveButtonId
        {
            get { return ( ViewState[ "SaveButtonId" ] == null ) ? String.Empty : ViewState[ "SaveButtonId" ] as string; }
            set { ViewState[ "SaveButtonId" ] = value; }
        }

        /// <summary>
        /// Gets or sets the Id of the Button control that will be used to restore the default values for the current ConfigurableAddon
        /// </summary>
        public string RestoreDefaultsButtonId
        {
            get { return ( ViewState[ "RestoreDefaultsButtonId" ] == null ) ? String.Empty : ViewState[ "RestoreDefaultsButtonId" ] as string; }
            set { ViewState[ "RestoreDefaultsButtonId" ] = value; }
        }

        /// <summary>
        /// Gets or sets the object that contains the data for this form
        /// </summary>
        public override object DataSource
        {
            get
            {
                CSContext context = CSContext.Current;
                // A "type" query value takes precedence and yields a new, unsaved addon; "AddonId"
                // is only consulted when no type is given or it produced nothing.
                if( _configurableAddon == null && Page.Request.QueryString[ "type" ] != null)
                    _configurableAddon = ConfigurableAddons.GetNewConfigurableAddon( Page.Request.QueryString[ "type" ] );
                if( _configurableAddon == null )
                {
                    if( context.QueryString[ "AddonId" ] != null )
                    {
                        Guid addonId = Guid.Empty;
                        // If the id does not parse, addonId keeps Guid.Empty and that empty id is
                        // still passed to the lookup.
                        Globals.TryParseGuid( context.QueryString[ "AddonId" ], out addonId );
                        _configurableAddon = ConfigurableAddons.GetConfigurableAddon( addonId );
                    }
                }

                return _configurableAddon;
                
            }
            set
            {
                // Null is rejected as well, because "is" is false for null, so the property cannot
                // be cleared through this setter.
                if( value is ConfigurableAddon )
                {
                    _configurableAddon = value as ConfigurableAddon;
                }
                else
                    throw new InvalidCastException( "DataSource must be a valid ConfigurableAddon object" );
            }
        }

        private ConfigurableAddon _configurableAddon;
        #endregion

        #region Overridden Members

        /// <summary>
        /// Overridden to add children controls
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The hidden field carries the serialized property data across postbacks and is read
            // by client script when the modal closes, so its ID must stay fixed.
            ConfigurationDataInputHidden = new HtmlInputHidden();
            ConfigurationDataInputHidden.ID = "state";
            Controls.Add( ConfigurationDataInputHidden );
        }

        protected override void AddPropertyControls()
        {
            base.AddPropertyControls();

            // The hidden field is created in CreateChildControls; the null check covers the case
            // where property controls are added before it exists.
            if( ConfigurationDataInputHidden != null )
                Controls.Add( ConfigurationDataInputHidden );
        }

        /// <summary>
        /// Overridden to attach this controls child controls
        /// </summary>
        protected override void AttachChildControls()
        {
            SaveButton = CSControlUtility.Instance().FindButtonControl( this, this.SaveButtonId );
            AddonConfigurationForm = CSControlUtility.Instance().FindControl( this, AddonConfigurationFormId ) as ConfigurationForm;
            ConfigurableAddonNameText = CSControlUtility.Instance().FindTextControl(this, ConfigurableAddonNameTextId);
            RestoreDefaultsButton = CSControlUtility.Instance().FindButtonControl(this, RestoreDefaultsButtonId);

            // Only the form and the save button are required; the name text and restore button are
            // optional and checked for null wherever they are used.
            if( AddonConfigurationForm == null || SaveButton == null )
                throw new InvalidOperationException( "AddonConfigurationFormId and SaveButtonId must be valid controls to render a ConfigureAddonForm" );

            SaveButton.Click += new EventHandler( SaveButton_Click );
            
            if (RestoreDefaultsButton != null)
                RestoreDefaultsButton.Click += new EventHandler(RestoreDefaultsButton_Click);
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Binding on every load, postbacks included, is what restores the addon from the
            // hidden field before click handlers run.
            DataBind();
            
        }

        /// <summary>
        /// Initializes the controls on this WrappedFormBase
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            ConfigurableAddon addon = DataSource as ConfigurableAddon;

            // With no addon the form is hidden and the method returns before the second base bind.
            if( addon == null )
            {
                AutomatedVisible = false;
                SaveButton.Visible = false;
                if (RestoreDefaultsButton != null)
                    RestoreDefaultsButton.Visible = false;
                return;
            }
            else
            {

            AddonConfigurationForm.Visible = true;
            SaveButton.Visible = true;
            // Values posted back in the hidden field are applied to the addon first, so edits made
            // across postbacks outlive the round trip.
            addon.DeserializePropertyData(ConfigurationDataInputHidden.Value);
            AddonConfigurationForm.ConfigurationData = addon;
            if(ConfigurableAddonNameText != null)
                ConfigurableAddonNameText.Text = Globals.HtmlEncode(addon.AddonName);

            // Bound a second time so child controls see the ConfigurationData assigned above.
            base.DataBind();
            }
        }
        #endregion

        #region Event Handlers
        private void SaveButton_Click( object sender, EventArgs e )
        {
            // Both this form's own validation and page validation must pass, the latter only when
            // the save button triggers validation.
            if( !IsValid() || ( SaveButton.CausesValidation && !Page.IsValid ) )
                return;

            if( AddonConfigurationForm.ConfigurationData != null )
            {
                // Control values are committed into the addon before it is serialized, so the
                // hidden field holds the edited state.
                AddonConfigurationForm.Commit( true );

                ConfigurationDataInputHidden.Value = ( AddonConfigurationForm.ConfigurationData as	ConfigurableAddon ).SerializePropertyData();

                // After saving, the serialized state is handed to the parent window's modal close
                // call, so the page that opened the dialog receives the new settings.
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(ConfigureAddonForm), "updateparentstate", String.Format("if (window.parent && window.parent.Valbeto_Modal) {{ window.parent.Valbeto_Modal.Close(document.getElementById('{0}').value); }}", ConfigurationDataInputHidden.ClientID), true);
            }
        }

        /// <summary>
        /// Restoring defaults only clears values in memory; nothing is written to the hidden field
        /// here.
        /// </summary>
        private void RestoreDefaultsButton_Click(object sender, EventArgs e)
        {
            if (AddonConfigurationForm.ConfigurationData == null)
                return;

            ConfigurableAddon addon = AddonConfigurationForm.ConfigurationData as ConfigurableAddon;

            if (addon != null)
            {
                // clear out all the custom values present on the addon 
                // so the underlying cached/persisted object will return the defaults
                foreach (PropertyGroup group in addon.PropertyGroups)
                {
                    foreach (Property property in group.GetAllProperties())
                        addon.ClearValue(property);
                }
            }

            // and be sure to update the visual controls to relfect this
            AddonConfigurationForm.ReloadControlValuesFromConfigurationData();
        }

        #endregion        
        #region IPostbackEventHandler

        /// <summary>
        /// Called when an instance of this class is loaded as the result of a postback
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent( string eventArgument )
        {
            // Postback arguments other than "reloaddata" are ignored.
            if( eventArgument == "reloaddata" )
        {
            ConfigurableAddon addon = DataSource as ConfigurableAddon;

            if( addon != null )
            {
                // Ensures the hidden field exists before its value is read.
                EnsureChildControls();
                
                addon.DeserializePropertyData(ConfigurationDataInputHidden.Value);
                AddonConfigurationForm.ReloadControlValuesFromConfigurationData();
            }
        }
        }
        #endregion
    }
}
