/*
 * Control panel page where a blog owner picks a theme for the current weblog, edits that theme's
 * configurable properties, and previews, saves, resets, imports or exports them. OnInit wires the
 * button handlers and fills the theme list. The list's selection comes from the theme query string
 * value, or else the weblog's saved theme. OnLoad then calls DataBind on every request, which
 * loads the data for the selected theme and section into ConfigurationForm and decides which areas
 * and buttons show. Previews are tracked by a cookie keyed by section: Update Preview stores a
 * copy of the form's data under the cookie's preview ID, while End Preview and Save delete that
 * copy and drop the section from the cookie.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using ControlPanelResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.ControlPanel.Blogs
{
    public class ThemeConfiguration : BaseBlogPage
    {
        protected ConfigurationForm ConfigurationForm;
        protected ResourceButton SaveButton;
        protected ResourceLinkButton UpdatePreviewButton;
        protected ResourceLinkButton EndPreviewButton;
        protected StatusMessage StatusMessage;
        protected Literal PreviewMessage;

        protected ResourceButton RestoreDefaultsButton;
        protected Button ExportConfiguration;
        protected ModalButton ImportButton;

        protected Valbeto.Glow.DropDownList Themes;
        protected HyperLink OpenPreview;

        protected System.Web.UI.Control ThemeSelectionArea;
        protected System.Web.UI.Control ThemeConfigurationArea;

        /// <summary>
        /// Name of the selected theme
        /// </summary>
        protected Literal ThemeName;
        /// <summary>
        /// Theme Preview Text
        /// </summary>
        protected Literal ThemePreviewText;
        /// <summary>
        /// Theme Preview Image
        /// </summary>
        protected Image ThemePreviewImage;

        /// <summary>
        /// Site-wide weblog settings read once per page instance: ThemeLocation says where themes
        /// are loaded from, and EnableThemes and EnableThemeConfiguration decide which parts of the
        /// page are shown.
        /// </summary>
        private WeblogConfiguration Config = WeblogConfiguration.Instance();

        /// <summary>
        /// Load runs before postback event handlers, so DataBind here always runs ahead of any
        /// button click, and the click handlers can override what it sets, such as StatusMessage
        /// visibility.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DataBind();
        }

        public override void DataBind()
        {
            // Loaded on every request for whatever theme Themes currently holds, paired with this
            // weblog's SectionID.
            ThemeConfigurationData configurationData = ThemeConfigurationDatas.GetThemeConfigurationData(Themes.SelectedValue, Config.ThemeLocation, CurrentWeblog.SectionID, false);
            // Only on the first request are the weblog's CSSOverride and SecondaryCSS extended
            // attributes copied into the freshly loaded theme data, so the form starts from them.
            if (!IsPostBack)
            {
                if (!String.IsNullOrEmpty(CurrentWeblog.GetExtendedAttribute("CSSOverride")))
                {
                    Property property = configurationData.GetProperty("cssOverrides");
                    // The override text goes only into a string property that is still empty, so a
                    // value already stored for the theme wins over the attribute.
                    if (property != null && property.DataType == PropertyType.String && String.IsNullOrEmpty(configurationData.GetStringValue(property)))
                    {
                        configurationData.SetStringValue(property, CurrentWeblog.GetExtendedAttribute("CSSOverride"));
                    }
                }

                if (!String.IsNullOrEmpty(CurrentWeblog.GetExtendedAttribute("SecondaryCSS")))
                {
                    Property property = configurationData.GetProperty("secondaryCssUrl");

                    // Takes the first selectable value whose text ends with the stored attribute,
                    // ignoring case; an attribute of blue.css would match an option ending in
                    // /blue.css, and the loop stops there. If nothing matches, the property keeps
                    // its loaded value.
                    if (property != null && property.SelectableValues != null)
                    {
                        foreach (PropertyValue value in property.SelectableValues)
                        {
                            if (value.Value.EndsWith(CurrentWeblog.GetExtendedAttribute("SecondaryCSS"), StringComparison.InvariantCultureIgnoreCase))
                            {
                                configurationData.SetObjectValue(property, value.Value);
                                break;
                            }
                        }
                    }
                }
            }

            ConfigurationForm.ConfigurationData = configurationData;

            // Title and preview text are HTML-encoded because a Literal writes its Text into the
            // page without encoding it.
            ThemeName.Text = Server.HtmlEncode(configurationData.ThemeConfiguration.ThemeTitle);
            ThemePreviewText.Text = Server.HtmlEncode(configurationData.ThemeConfiguration.PreviewText);

            // A theme without a preview image hides the Image control rather than rendering it
            // with an empty source.
            if (String.IsNullOrEmpty(configurationData.ThemeConfiguration.PreviewImageUrl))
                ThemePreviewImage.Visible = false;
            else
                ThemePreviewImage.ImageUrl = configurationData.ThemeConfiguration.PreviewImageUrl;



            // Set true as soon as any property group is visible; with no visible group there is
            // nothing to import, export or reset, so those three buttons hide even when theme
            // configuration is enabled.
            bool ConfigurationPropertiesExist = false;
            if (ConfigurationForm.ConfigurationData.PropertyGroups != null)
            {
                foreach (PropertyGroup group in ConfigurationForm.ConfigurationData.PropertyGroups)
                {
                    if (group.Visible)
                    {
                        ConfigurationPropertiesExist = true;
                        break;
                    }
                }
            }

            this.ImportButton.Visible = ConfigurationPropertiesExist && Config.EnableThemeConfiguration;
            this.RestoreDefaultsButton.Visible = ConfigurationPropertiesExist && Config.EnableThemeConfiguration;
            this.ExportConfiguration.Visible = ConfigurationPropertiesExist && Config.EnableThemeConfiguration;

            ConfigurationForm.Visible = Config.EnableThemeConfiguration;
            ThemeConfigurationArea.Visible = Config.EnableThemeConfiguration;

            // The theme picker and the configuration area are switched by separate settings, so
            // either feature can be turned off on its own.
            Themes.Visible = Config.EnableThemes;
            ThemeSelectionArea.Visible = Config.EnableThemes;


            if (Config.EnableThemes)
            {
                // When there are configurable properties, changing the theme asks for confirmation
                // first, because the page reloads with the new theme in the query string and
                // unsaved edits are left behind; on cancel the list is set back to the current
                // value. Format slots: {0} this page's URL, {1} the list's client ID, {2} the
                // current selection, {3} the JavaScript-encoded warning.
                if (ConfigurationPropertiesExist && Config.EnableThemeConfiguration)
                    Themes.Attributes["onchange"] = String.Format("if (window.confirm('{3}')) {{ window.location = '{0}?theme=' + {1}.GetValue(); }} else {{ {1}.SetValue('{2}'); }}", Page.ResolveUrl("~/ControlPanel/Blogs/ThemeConfiguration.aspx"), Themes.ClientID, Themes.SelectedValue, JavaScript.Encode(ControlPanelResourceManager.GetString("CP_Blog_ThemeConfiguration_ThemeName_Warning")));
                else
                    Themes.Attributes["onchange"] = String.Format("window.location = '{0}?theme=' + {1}.GetValue();", Page.ResolveUrl("~/ControlPanel/Blogs/ThemeConfiguration.aspx"), Themes.ClientID);
            }



            // Import opens a modal page whose query string carries the section ID, the URL-encoded
            // theme name and the application type.
            ImportButton.Url = "~/ControlPanel/Blogs/ThemeConfigurationImport.aspx?SectionID=" + CurrentWeblog.SectionID + "&theme=" + Page.Server.UrlEncode(Themes.SelectedValue) + "&appType=" + ApplicationType.Weblog;

            // Export sends the browser to the export handler and returns false so the button never
            // posts back; ApplyAppPathModifier resolves the ~ path before it is JavaScript-encoded
            // into the quoted string.
            ExportConfiguration.OnClientClick = "window.location = '" + JavaScript.Encode(Page.Response.ApplyAppPathModifier("~/ControlPanel/Blogs/ThemeConfigurationExport.ashx?SectionID=" + CurrentWeblog.SectionID + "&theme=" + Page.Server.UrlEncode(Themes.SelectedValue) + "&appType=" + ApplicationType.Weblog)) + "'; return false;";

            // Hidden on every bind; SaveButton_Click shows it again because it runs later in the
            // same request.
            StatusMessage.Visible = false;

            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);
            UpdateMessages(cookie);

            base.DataBind();
        }


        /// <summary>
        /// Switches the preview wording on whether the cookie holds a preview for this section.
        /// While previewing, the main button reads as Update Preview, End Preview shows, and
        /// OpenPreview links to the blog's home page. Otherwise the button reads as Start Preview
        /// and the other two are hidden. Each handler calls this after changing the cookie so the
        /// labels match the new state.
        /// </summary>
        protected void UpdateMessages(ThemeConfigurationPreviewCookie cookie)
        {
            if (cookie.IsPreviewing(CurrentWeblog.SectionID))
            {
                PreviewMessage.Text = ControlPanelResourceManager.GetString("CP_Blog_ThemeConfiguration_Preview_UpdateDescription");
                UpdatePreviewButton.ResourceName = "CP_Blog_ThemeConfiguration_UpdatePreview";
                EndPreviewButton.Visible = true;

                OpenPreview.Visible = true;
                OpenPreview.NavigateUrl = BlogUrls.Instance().HomePage(CurrentWeblog.ApplicationKey);
            }
            else
            {
                PreviewMessage.Text = ControlPanelResourceManager.GetString("CP_Blog_ThemeConfiguration_Preview_StartDescription");
                UpdatePreviewButton.ResourceName = "CP_Blog_ThemeConfiguration_StartPreview";
                EndPreviewButton.Visible = false;

                OpenPreview.Visible = false;
            }
        }


        /// <summary>
        /// Handlers and the theme list are set up in Init so the list already has items and a
        /// selection when DataBind reads Themes.SelectedValue during Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SaveButton.Click += new EventHandler(SaveButton_Click);
            UpdatePreviewButton.Click += new EventHandler(UpdatePreviewButton_Click);
            EndPreviewButton.Click += new EventHandler(EndPreviewButton_Click);
            RestoreDefaultsButton.Click += new EventHandler(RestoreDefaultsButton_Click);
            // The client-side confirm returns false on cancel, which stops the postback, so
            // RestoreDefaultsButton_Click runs only after the user agrees.
            RestoreDefaultsButton.Attributes.Add("onclick", "return window.confirm('" + JavaScript.Encode(ControlPanelResourceManager.GetString("CP_Blog_ThemeConfiguration_RestoreDefaultsWarning")) + "');");
            PopulateWithThemes(Themes);
        }

        /// <summary>
        /// Ends the preview for this section only. The stored preview copy for the selected theme
        /// is deleted by its preview ID, the section is removed from the cookie, and the cookie is
        /// written back. Without an active preview, only the messages are refreshed.
        /// </summary>
        private void EndPreviewButton_Click(object sender, EventArgs e)
        {
            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);
            if (cookie.IsPreviewing(CurrentWeblog.SectionID))
            {
                ThemeConfigurationDatas.Delete(Themes.SelectedValue, CurrentWeblog.SectionID, cookie.PreviewID);

                cookie.RemovePreview(CurrentWeblog.SectionID);

                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }

            UpdateMessages(cookie);
        }

        /// <summary>
        /// Starts or refreshes a preview: the form's values are committed, the data is cloned, and
        /// the clone is stored tagged with the cookie's preview ID.
        /// </summary>
        private void UpdatePreviewButton_Click(object sender, EventArgs e)
        {
            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

            // Commit runs before Clone, so whatever it writes into ConfigurationData is part of
            // the copy.
            ConfigurationForm.Commit(false);

            ThemeConfigurationData previewData = ConfigurationForm.ConfigurationData.Clone() as ThemeConfigurationData;
            if (previewData != null)
            {
                // SetPreviewTheme runs before PreviewID is read, so the clone carries the ID the
                // cookie holds for this section; the cookie is written back only after the data is
                // stored.
                cookie.SetPreviewTheme(CurrentWeblog.SectionID, Themes.SelectedValue);
                previewData.PreviewID = cookie.PreviewID;
                ThemeConfigurationDatas.Update(previewData);
                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }

            UpdateMessages(cookie);
        }

        /// <summary>
        /// Clears every property in every group of the current data and reloads the form controls
        /// from it; this handler calls no save itself, so stored values change only through a later
        /// Save.
        /// </summary>
        private void RestoreDefaultsButton_Click(object sender, EventArgs e)
        {
            ThemeConfigurationData data = ConfigurationForm.ConfigurationData as ThemeConfigurationData;
            if (data != null)
            {
                foreach (PropertyGroup group in data.PropertyGroups)
                {
                    foreach (Property property in group.GetAllProperties())
                    {
                        data.ClearValue(property);
                    }
                }
            }
            ConfigurationForm.ReloadControlValuesFromConfigurationData();
        }

        /// <summary>
        /// Commits the form and discards any preview for this section in the same way
        /// EndPreviewButton_Click does. It then stores the selected theme on the weblog.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            ConfigurationForm.Commit();
            ThemeConfigurationPreviewCookie cookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

            if (cookie.IsPreviewing(CurrentWeblog.SectionID))
            {
                ThemeConfigurationDatas.Delete(Themes.SelectedValue, CurrentWeblog.SectionID, cookie.PreviewID);

                cookie.RemovePreview(CurrentWeblog.SectionID);

                ThemeConfigurationDatas.UpdatePreviewCookie(Context, cookie);
            }

            CurrentWeblog.Theme = Themes.SelectedValue;

            // Clearing these attributes stops DataBind from copying them into the theme data again
            // on later first loads.
            CurrentWeblog.SetExtendedAttribute("CSSOverride", null);
            CurrentWeblog.SetExtendedAttribute("SecondaryCSS", null);

            // Persists the new theme and the cleared attributes together.
            Weblogs.Update(CurrentWeblog);

            UpdateMessages(cookie);

            StatusMessage.ResourceName = "CP_Config_OK";
            StatusMessage.Success = true;
            StatusMessage.Visible = true;
        }

        /// <summary>
        /// Rebuilds the list with one item per theme found under ThemeLocation. Each item's display
        /// HTML shows the encoded title, the preview text only when theme configuration is enabled,
        /// and either the preview image at 200 by 150 or a no-image message. The item value is the
        /// lower-cased theme name, which is what SelectedValue and the theme query string carry.
        /// </summary>
        public void PopulateWithThemes(Valbeto.Glow.DropDownList list)
        {
            // A theme query string value, as set by the list's onchange script, takes priority
            // over the weblog's saved theme.
            string selectedTheme = Page.Request.QueryString["theme"] ?? CurrentWeblog.Theme;

            // Clearing first keeps items from doubling if the method runs more than once on the
            // same list.
            list.Items.Clear();

            string text;
            foreach (CommunityServer.Components.ThemeConfiguration theme in ThemeConfigurations.GetThemeConfigurations(Config.ThemeLocation))
            {
                if (!String.IsNullOrEmpty(theme.PreviewImageUrl))
                    text = String.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><img src=\"{2}\" border=\"0\" alt=\"{0}\" width=\"200\" height=\"150\" /></td></tr></table>", Globals.HtmlEncode(theme.ThemeTitle), Config.EnableThemeConfiguration ? Globals.HtmlEncode(theme.PreviewText) : "", Page.ResolveUrl(theme.PreviewImageUrl));
                else
                    text = String.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><div>{2}</div></td></tr></table>", Globals.HtmlEncode(theme.ThemeTitle), Config.EnableThemeConfiguration ? Globals.HtmlEncode(theme.PreviewText) : "", ControlPanelResourceManager.GetString("CP_Blog_ThemeConfiguration_Preview_NoPreviewImage"));

                list.Items.Add(new Valbeto.Glow.DropDownListItem(text, theme.ThemeTitle, theme.ThemeName.ToLower()));
            }

            list.SelectedValue = selectedTheme;
        }
    }
}
