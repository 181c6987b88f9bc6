/*
 * Edits the theme of a hub. An optional dropdown picks the theme, and a ConfigurationForm binds to
 * that theme's configuration data and saves it. Other buttons start, update and end a preview,
 * export the data, and restore defaults. AttachChildControls finds the child controls through ids
 * stored in ViewState, wires their clicks and fills the dropdown. DataBind then loads the data for
 * the selected theme, sets which buttons show, and writes the dropdown's client-side change
 * script. Preview state lives in a cookie keyed by the hub's SectionID. A preview stores a clone
 * of the form's data under the cookie's PreviewID, and Save or End Preview deletes that copy
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using Valbeto.Glow;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using DropDownList = Valbeto.Glow.DropDownList;
using Image = System.Web.UI.WebControls.Image;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// A control used to render and save theme configuration options for a given content type
    /// </summary>
    public class HubThemeConfigurationForm : WrappedFormBase
    {
        /// <summary>
        /// Taken when the control is constructed and used for the EnableThemeConfiguration and
        /// EnableThemes switches.
        /// </summary>
        private HubConfiguration Config = HubConfiguration.Instance();

        /// <summary>
        /// Set in AttachChildControls. Only ThemeConfigurationForm and SaveButton are required;
        /// every other control may be null, and each use checks for that.
        /// </summary>
        private ConfigurationForm ThemeConfigurationForm;
        private IButton SaveButton;
        private IButton ExportButton;
        private IButton RestoreDefaultsButton;
        private Modal ImportModalButton;
        private IButton UpdatePreviewButton;
        private IButton StartPreviewButton;
        private IButton EndPreviewButton;
        private DropDownList ThemeDropDownList;
        private IText ThemeNameText;
        private IText ThemeDescriptionText;
        private Image ThemePreviewImage;

        /// <summary>
        /// Like the public properties below, these collections are kept in Controls by their
        /// setters.
        /// </summary>
        private Actions _previewUpdatedActions;
        private Actions _previewEndedActions;
        private Actions _saveSuccessfulActions;
        private Actions _defaultsRestoredActions;

        private Hub _hub;

        /// <summary>
        /// Defines the actions that are taken when the theme preview is updated
        /// </summary>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false),
        DefaultValue(null)
        ]
        public virtual Actions PreviewUpdatedActions
        {
            get
            {
                return _previewUpdatedActions;
            }
            set
            {
                // The old collection is removed before the new one is added, so Controls holds at
                // most one per property.
                if (_previewUpdatedActions != null)
                    Controls.Remove(_previewUpdatedActions);
                _previewUpdatedActions = value;
                if (_previewUpdatedActions != null)
                    Controls.Add(_previewUpdatedActions);
            }
        }

        /// <summary>
        /// Defines the actions that are taken when the theme preview is ended
        /// </summary>
        [
         PersistenceMode(PersistenceMode.InnerProperty),
         Browsable(false),
         DefaultValue(null)
         ]
        public virtual Actions PreviewEndedActions
        {
            get
            {
                return _previewEndedActions;
            }
            set
            {
                if (_previewEndedActions != null)
                    Controls.Remove(_previewEndedActions);
                _previewEndedActions = value;
                if (_previewEndedActions != null)
                    Controls.Add(_previewEndedActions);
            }
        }

        /// <summary>
        /// Defines the actions that are taken when the theme configuration is saved
        /// successfully
        /// </summary>
        [
         Browsable(false),
         PersistenceMode(PersistenceMode.InnerProperty),
         DefaultValue(null)
         ]
        public virtual Actions SaveSuccessfulActions
        {
            get
            {
                return _saveSuccessfulActions;
            }
            set
            {
                if (_saveSuccessfulActions != null)
                    Controls.Remove(_saveSuccessfulActions);
                _saveSuccessfulActions = value;
                if (_saveSuccessfulActions != null)
                    Controls.Add(_saveSuccessfulActions);
            }
        }

        /// <summary>
        /// Defines the actions that are taken when the configuration is restored to the default
        /// configuration
        /// </summary>
        [
        Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null)
        ]
        public virtual Actions DefaultsRestoredActions
        {
            get
            {
                return _defaultsRestoredActions;
            }
            set
            {
                if (_defaultsRestoredActions != null)
                    Controls.Remove(_defaultsRestoredActions);
                _defaultsRestoredActions = value;
                if (_defaultsRestoredActions != null)
                    Controls.Add(_defaultsRestoredActions);
            }
        }

        /// <summary>
        /// Gets or sets the id of the button that is used to update the preview of the theme configuration
        /// </summary>
        public string UpdatePreviewButtonId
        {
            get
            {
                // Each id below is stored in ViewState so it survives postbacks. An unset id reads
                // as an empty string, which finds no control.
                return (string)(ViewState["UpdatePreviewButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["UpdatePreviewButtonId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the button that is used to start the preview of the theme configuration
        /// </summary>
        public string StartPreviewButtonId
        {
            get
            {
                return (string)(ViewState["StartPreviewButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["StartPreviewButtonId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the button that is used to end the preview of the theme configuration
        /// </summary>
        public string EndPreviewButtonId
        {
            get
            {
                return (string)(ViewState["EndPreviewButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["EndPreviewButtonId"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the id of the text control on which to bind the theme name
        /// </summary>
        public string ThemeNameTextId
        {
            get
            {
                return (string)(ViewState["ThemeNameTextId"] ?? string.Empty);
            }
            set
            {
                ViewState["ThemeNameTextId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the text control on which to bind the theme description
        /// </summary>
        public string ThemeDescriptionTextId
        {
            get
            {
                return (string)(ViewState["ThemeDescriptionTextId"] ?? string.Empty);
            }
            set
            {
                ViewState["ThemeDescriptionTextId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the image control to bind the theme preview image
        /// </summary>
        public string ThemePreviewImageId
        {
            get
            {
                return (string)(ViewState["ThemePreviewImageId"] ?? string.Empty);
            }
            set
            {
                ViewState["ThemePreviewImageId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the form responsible for rendering and saving the theme configuration
        /// </summary>
        public string ThemeConfigurationFormId
        {
            get
            {
                // Required; AttachChildControls throws if this id does not resolve to a
                // ConfigurationForm.
                return (string)(ViewState["ThemeConfigurationFormId"] ?? string.Empty);
            }
            set
            {
                ViewState["ThemeConfigurationFormId"] = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the id of the button used to save the theme configuration
        /// </summary>
        public string SaveButtonId
        {
            get
            {
                // Required; AttachChildControls throws if this id does not resolve to a button.
                return (string)(ViewState["SaveButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["SaveButtonId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the modal button used to import a theme configuration
        /// </summary>
        public string ImportModalButtonId
        {
            get
            {
                return (string)(ViewState["ImportModalButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["ImportModalButtonId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the button used to export the theme configuration
        /// </summary>
        public string ExportButtonId
        {
            get
            {
                return (string)(ViewState["ExportButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["ExportButtonId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the button used to restore the theme configuration
        /// to the default configuration
        /// </summary>
        public string RestoreDefaultsButtonId
        {
            get
            {
                return (string)(ViewState["RestoreDefaultsButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["RestoreDefaultsButtonId"] = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the id of the theme dropdown list used to pick the current theme and see other
        /// theme configurations.
        /// </summary>
        public string ThemeDropDownListId
        {
            get
            {
                return (string)(ViewState["ThemeDropDownListId"] ?? string.Empty);
            }
            set
            {
                ViewState["ThemeDropDownListId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the DataSource (a Hub object) between the databinding context and the control
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The current hub is looked up on first read and cached. A null result is looked
                // up again on the next read.
                if (_hub == null)
                {
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                }

                return _hub;
            }
            set
            {
                // Null also fails the type test and throws InvalidCastException.
                if (value is Hub)
                {
                    _hub = (value as Hub);
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }

        protected override void AddPropertyControls()
        {
            // Re-adds the Actions collections when the base class rebuilds its property controls.
            if (PreviewEndedActions != null)
                Controls.Add(PreviewEndedActions);
            if (PreviewUpdatedActions != null)
                Controls.Add(PreviewUpdatedActions);
            if (SaveSuccessfulActions != null)
                Controls.Add(SaveSuccessfulActions);
            if (DefaultsRestoredActions != null)
                Controls.Add(DefaultsRestoredActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            // Results are cast with "as", so a control of the wrong type under a matching id comes
            // back as null, the same as a missing one.
            ThemeConfigurationForm = HubControlUtility.Instance().FindControl(this, ThemeConfigurationFormId) as ConfigurationForm;
            SaveButton = HubControlUtility.Instance().FindButtonControl(this, SaveButtonId);
            ImportModalButton = HubControlUtility.Instance().FindControl(this, ImportModalButtonId) as Modal;
            ExportButton = HubControlUtility.Instance().FindButtonControl(this, ExportButtonId);
            RestoreDefaultsButton = HubControlUtility.Instance().FindButtonControl(this, RestoreDefaultsButtonId);
            ThemeDropDownList = HubControlUtility.Instance().FindControl(this, ThemeDropDownListId) as DropDownList;
            UpdatePreviewButton = HubControlUtility.Instance().FindButtonControl(this, UpdatePreviewButtonId);
            StartPreviewButton = HubControlUtility.Instance().FindButtonControl(this, StartPreviewButtonId);
            EndPreviewButton = HubControlUtility.Instance().FindButtonControl(this, EndPreviewButtonId);
            ThemeNameText = HubControlUtility.Instance().FindTextControl(this, ThemeNameTextId);
            ThemeDescriptionText = HubControlUtility.Instance().FindTextControl(this, ThemeDescriptionTextId);
            ThemePreviewImage = HubControlUtility.Instance().FindControl(this, ThemePreviewImageId) as Image;

            // Only the form and the save button are required; the optional controls are simply
            // skipped when absent.
            if (ThemeConfigurationForm == null || SaveButton == null)
                throw new InvalidOperationException("ThemeConfigurationFormId and SaveButtonId must be valid controls to render a ThemeConfigurationForm");

            // This configuration is used only for the EnableThemes check below, while DataBind
            // reads the Config field.
            HubConfiguration config = HubConfiguration.Instance(false);

            SaveButton.Click += new EventHandler(SaveButton_Click);
            if (ExportButton != null)
                ExportButton.Click += new EventHandler(ExportButton_Click);
            if (RestoreDefaultsButton != null)
                RestoreDefaultsButton.Click += new EventHandler(RestoreDefaultsButton_Click);
            // Start Preview and Update Preview share one handler, because both commit the current
            // values and store them as the preview.
            if (StartPreviewButton != null)
                StartPreviewButton.Click += new EventHandler(StartUpdatePreviewButton_Click);
            if (UpdatePreviewButton != null)
                UpdatePreviewButton.Click += new EventHandler(StartUpdatePreviewButton_Click);
            if (EndPreviewButton != null)
                EndPreviewButton.Click += new EventHandler(EndPreviewButton_Click);

            // Filling the list also selects the query-string theme or the hub's theme, which
            // DataBind and the click handlers then read through SelectedValue.
            if (ThemeDropDownList != null)
                PopulateWithThemes(ThemeDropDownList);

            // With themes disabled the dropdown is hidden; DataBind sets its visibility again from
            // the same setting.
            if (ThemeDropDownList != null && !((ThemedApplicationKeyApplicationConfiguration)config).EnableThemes)
                ThemeDropDownList.Visible = false;
        }

        public override void DataBind()
        {
            base.DataBind();

            Hub hub = DataSource as Hub;
            // Without a hub, or without Section_Manage on it for the current user, the whole
            // control is hidden in the else branch.
            if (hub != null && Permissions.ValidatePermissions(hub, Permission.Section_Manage, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
            {
                // The data comes from the dropdown's selection when there is a dropdown, and
                // otherwise from the hub's stored theme. It is scoped to the theme location and
                // the hub's SectionID.
                ThemeConfigurationData data = ThemeConfigurationDatas.GetThemeConfigurationData(((ThemeDropDownList != null) ? ThemeDropDownList.SelectedValue : hub.Theme), ((ThemedApplicationKeyApplicationConfiguration)HubConfiguration.Instance()).ThemeLocation, hub.SectionID, false);

                ThemeConfigurationForm.ConfigurationData = data;
                ThemeConfigurationForm.DataBind();

                // The title and preview text come from the theme configuration and are
                // HTML-encoded before they reach the text controls.
                if (ThemeNameText != null)
                    ThemeNameText.Text = Globals.HtmlEncode(data.ThemeConfiguration.ThemeTitle);

                if (ThemeDescriptionText != null)
                    ThemeDescriptionText.Text = Globals.HtmlEncode(data.ThemeConfiguration.PreviewText);

                if (ThemePreviewImage != null)
                {
                    // With no preview URL the image is hidden. Otherwise ApplyAppPathModifier
                    // adjusts the URL, for example for cookieless sessions.
                    if (string.IsNullOrEmpty(data.ThemeConfiguration.PreviewImageUrl))
                        ThemePreviewImage.Visible = false;
                    else
                        ThemePreviewImage.ImageUrl = Context.Response.ApplyAppPathModifier(data.ThemeConfiguration.PreviewImageUrl);
                }

                //Decide if permissions allow for import and export functionality
                bool showManagementOptions = false;
                // Management options show only if at least one property group is visible. For
                // example, if every group is hidden, then import, restore and export are all
                // hidden.
                if (ThemeConfigurationForm.ConfigurationData.PropertyGroups != null)
                {
                    foreach (PropertyGroup pg in ThemeConfigurationForm.ConfigurationData.PropertyGroups)
                    {
                        if (pg.Visible)
                        {
                            showManagementOptions = true;
                            break;
                        }
                    }
                }

                // These buttons also need EnableThemeConfiguration. Either condition being false
                // hides all three.
                if (ImportModalButton != null)
                    ImportModalButton.Visible = (showManagementOptions && Config.EnableThemeConfiguration);
                if (RestoreDefaultsButton != null)
                    RestoreDefaultsButton.Visible = (showManagementOptions && Config.EnableThemeConfiguration);
                if (ExportButton != null)
                    ExportButton.Visible = (showManagementOptions && Config.EnableThemeConfiguration);

                // If this hub is being previewed, Update Preview and End Preview show; if not,
                // only Start Preview shows. The click handlers switch the same three buttons the
                // same way.
                ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

                if (cookie.IsPreviewing(hub.SectionID))
                {
                    if (UpdatePreviewButton != null)
                        UpdatePreviewButton.Visible = true;
                    if (StartPreviewButton != null)
                        StartPreviewButton.Visible = false;
                    if (EndPreviewButton != null)
                        EndPreviewButton.Visible = true;
                }
                else
                {
                    if (UpdatePreviewButton != null)
                        UpdatePreviewButton.Visible = false;
                    if (StartPreviewButton != null)
                        StartPreviewButton.Visible = true;
                    if (EndPreviewButton != null)
                        EndPreviewButton.Visible = false;
                }

                ThemeConfigurationForm.Visible = Config.EnableThemeConfiguration;

                if (ThemeDropDownList != null)
                {
                    // The redirect URL is built without its query string. A "?" is appended, the
                    // string is cut at its first "?", and then a "?" is added back. For example,
                    // ".../hub.aspx?theme=x" becomes ".../hub.aspx?theme=x?", then ".../hub.aspx",
                    // and finally ".../hub.aspx?", before "theme=" is appended.
                    string redirect = HubControlUtility.Instance().GetCurrentCSContext(Page).CurrentUri.AbsoluteUri;

                    redirect += "?";
                    redirect = redirect.Remove(redirect.IndexOf('?'));

                    if (redirect.IndexOf('?') == -1)
                        redirect += "?";
                    else
                        redirect += "&";

                    // When settings can be edited, changing the theme asks for confirmation first.
                    // If the user cancels, the script resets the dropdown to the value selected at
                    // render time. The concatenated text is the format string, so its literal
                    // braces are doubled and {0} becomes the dropdown's client id.
                    if (showManagementOptions)
                    {
                        ThemeDropDownList.Attributes["onchange"] = string.Format("if (window.confirm('" + JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("Hub_ThemeConfiguration_ThemeName_Warning")) + "')) {{ window.location = '" + redirect + "theme=' + {0}.GetValue(); }} else {{ {0}.SetValue('" + ThemeDropDownList.SelectedValue + "'); }}", ThemeDropDownList.ClientID);
                    }
                    else
                    {
                        ThemeDropDownList.Attributes["onchange"] = string.Format("window.location = '" + redirect + "theme=' + {0}.GetValue();", ThemeDropDownList.ClientID);
                    }

                    ThemeDropDownList.Visible = ((ThemedApplicationKeyApplicationConfiguration)Config).EnableThemes;
                }

                if (ImportModalButton != null)
                {
                    // The import modal points at this hub's application key and the URL-encoded
                    // name of the theme that is bound.
                    ImportModalButton.Url = HubUrls.Instance().ImportThemeConfiguration(hub.ApplicationKey, Globals.UrlEncode(data.ThemeName));
                }
            }
            else
            {
                AutomatedVisible = false;
            }
        }

        /// <summary>
        /// Clears the value of every property in every group and then reloads the form's controls.
        /// This handler commits nothing.
        /// </summary>
        private void RestoreDefaultsButton_Click(object sender, EventArgs e)
        {
            ThemeConfigurationData data = ThemeConfigurationForm.ConfigurationData as ThemeConfigurationData;

            // When ConfigurationData is not ThemeConfigurationData, nothing is cleared, but the
            // reload and the Actions still run.
            if (data != null)
            {
                foreach (PropertyGroup pg in data.PropertyGroups)
                {
                    foreach (Property p in pg.GetAllProperties())
                    {
                        data.ClearValue(p);
                    }
                }
            }

            ThemeConfigurationForm.ReloadControlValuesFromConfigurationData();

            if (DefaultsRestoredActions != null)
                DefaultsRestoredActions.Execute(this, DataSource);
        }

        /// <summary>
        /// The exporter writes into the response, and Response.End then stops page processing, so
        /// no page markup follows the exported content.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            Hub hub = DataSource as Hub;

            if (hub == null)
                return;

            ThemeConfigurationDataExporter tcde = new ThemeConfigurationDataExporter(ThemeConfigurationForm.ConfigurationData as ThemeConfigurationData, Context, CSControlUtility.Instance().GetCurrentCSContext(Page));
            tcde.Export();
            Context.Response.End();
        }

        /// <summary>
        /// Save order: validate, commit the form, drop any preview for this hub, store the
        /// dropdown's theme on the hub, run the Actions, then reset the preview buttons.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            //If the button in fact does not cause validation, go ahead and update the page's validity anyways.
            if (!IsValid() || ((SaveButton.CausesValidation && !Page.IsValid)))
                return;

            Hub hub = DataSource as Hub;
            if (hub == null)
                return;

            ThemeConfigurationForm.Commit();

            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

            // Once the configuration is committed, the preview copy is deleted using the same
            // theme, SectionID and PreviewID it was stored under. The hub is then removed from the
            // cookie.
            if (cookie.IsPreviewing(hub.SectionID))
            {
                ThemeConfigurationDatas.Delete(((ThemeDropDownList != null) ? ThemeDropDownList.SelectedValue : hub.Theme), hub.SectionID, cookie.PreviewID);
                cookie.RemovePreview(hub.SectionID);
                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }
            // Without a dropdown, the hub's theme is left as it was and only its configuration is
            // saved.
            if (ThemeDropDownList != null)
            {
                hub.Theme = ThemeDropDownList.SelectedValue;
                Components.Hubs.Update(hub);
            }

            if (SaveSuccessfulActions != null)
                SaveSuccessfulActions.Execute(this, DataSource);
                        
            // Returns the buttons to the not-previewing state, matching what DataBind shows when
            // the cookie has no preview.
            if (UpdatePreviewButton != null)
                UpdatePreviewButton.Visible = false;
            if (StartPreviewButton != null)
                StartPreviewButton.Visible = true;
            if (EndPreviewButton != null)
                EndPreviewButton.Visible = false;
        }

        /// <summary>
        /// Uses the same preview cleanup as Save but commits nothing, so the saved configuration
        /// stays as it was.
        /// </summary>
        private void EndPreviewButton_Click(object sender, EventArgs e)
        {
            Hub hub = DataSource as Hub;
            if (hub == null)
                return;

            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

            if (cookie.IsPreviewing(hub.SectionID))
            {
                ThemeConfigurationDatas.Delete(((ThemeDropDownList != null) ? ThemeDropDownList.SelectedValue : hub.Theme), hub.SectionID, cookie.PreviewID);
                cookie.RemovePreview(hub.SectionID);
                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }

            if (PreviewEndedActions != null)
                PreviewEndedActions.Execute(this, DataSource);

            if (UpdatePreviewButton != null)
                UpdatePreviewButton.Visible = false;
            if (StartPreviewButton != null)
                StartPreviewButton.Visible = true;
            if (EndPreviewButton != null)
                EndPreviewButton.Visible = false;
        }

        /// <summary>
        /// Used by both Start Preview and Update Preview. The form is committed with Commit(false),
        /// and a clone of its data is stored as the preview copy, so the form's own data object is
        /// not the one saved.
        /// </summary>
        private void StartUpdatePreviewButton_Click(object sender, EventArgs e)
        {
            Hub hub = DataSource as Hub;
            if (hub == null)
                return;

            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

            ThemeConfigurationForm.Commit(false);
            ThemeConfigurationData data = ThemeConfigurationForm.ConfigurationData.Clone() as ThemeConfigurationData;

            if (data != null)
            {
                // The cookie records the selected theme for this hub's section. Its PreviewID tags
                // the stored copy, and Save and End Preview later delete the copy by that id.
                cookie.SetPreviewTheme(hub.SectionID, ((ThemeDropDownList != null) ? ThemeDropDownList.SelectedValue : hub.Theme));
                data.PreviewID = cookie.PreviewID;
                ThemeConfigurationDatas.Update(data);
                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }

            if (PreviewUpdatedActions != null)
                PreviewUpdatedActions.Execute(this, DataSource);

            if (UpdatePreviewButton != null)
                UpdatePreviewButton.Visible = true;
            if (StartPreviewButton != null)
                StartPreviewButton.Visible = false;
            if (EndPreviewButton != null)
                EndPreviewButton.Visible = true;
        }

        /// <summary>
        /// The selected theme is taken from the "theme" query-string value written by the
        /// dropdown's change script, falling back to the hub's theme. With no hub, the list is left
        /// untouched.
        /// </summary>
        protected void PopulateWithThemes(DropDownList list)
        {
            Hub hub = DataSource as Hub;
            if (hub == null)
                return;

            string selectedTheme = Context.Request.QueryString["theme"] ?? (hub.Theme);
            // Clearing first means calling this again does not duplicate items.
            list.Items.Clear();

            List<ThemeConfiguration> themes = ThemeConfigurations.GetThemeConfigurations(((ThemedApplicationKeyApplicationConfiguration)HubConfiguration.Instance()).ThemeLocation);

            string theItemHtml;
            foreach (ThemeConfiguration theme in themes)
            {
                // Each item shows an HTML table with the encoded title, and the preview text only
                // when theme configuration is enabled. The second cell holds a 200x150 preview
                // image, or the resource's no-preview text when there is no image URL.
                if (!string.IsNullOrEmpty(theme.PreviewImageUrl))
                    theItemHtml = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><img src=\"{2}\" border=\"0\" alt=\"{0}\" width=\"200\" height=\"150\" /></td></tr></table>", Globals.HtmlEncode(theme.ThemeTitle), ((Config.EnableThemeConfiguration) ? Globals.HtmlEncode(theme.PreviewText) : ""), ResolveUrl(theme.PreviewImageUrl));
                else
                    theItemHtml = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><div>{2}</div></td></tr></table>", Globals.HtmlEncode(theme.ThemeTitle), ((Config.EnableThemeConfiguration) ? Globals.HtmlEncode(theme.PreviewText) : ""), CommunityServer.Components.ResourceManager.GetString("Hub_ThemeConfiguration_Preview_NoPreviewImage"));

                // The item is built from the markup, the title and the lowercased ThemeName.
                list.Items.Add(new DropDownListItem(theItemHtml, theme.ThemeTitle, theme.ThemeName.ToLower()));
            }

            list.SelectedValue = selectedTheme;
        }
    }
}
