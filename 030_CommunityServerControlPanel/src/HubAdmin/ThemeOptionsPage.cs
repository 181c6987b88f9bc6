/*
 * Control-panel page for hub theme and avatar settings held in HubConfiguration. On first load it
 * copies configuration values into the form and binds the list of selectable avatars. On every
 * request it rebuilds the default-theme drop-down from the configured theme location. Saving
 * writes the form back unless the configuration is file-only, in which case the options are
 * hidden. Uploading or deleting a selectable avatar takes effect at once and then reloads the
 * page.
 */
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Hubs.Components;
using System;
using Valbeto.Glow;
using System.Text;
using System.Web.UI.WebControls;

using CommunityServer.ControlPanel.Components;
using CommunityServer.Controls;
using System.Web.UI.HtmlControls;

namespace CommunityServer.ControlPanel.HubAdmin {
    public class ThemeOptionsPage : BaseHubAdminPage {
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList enableThemes;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList enableThemeConfiguration;
        protected Valbeto.Glow.DropDownList defaultTheme;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;
        protected CommunityServer.ControlPanel.Controls.ConfigOKStatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.FileOnlyStatusMessage FOStatus;
        protected System.Web.UI.WebControls.PlaceHolder OptionHolder;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList EnableAvatars;
        protected System.Web.UI.WebControls.TextBox AvatarWidth;
        protected System.Web.UI.WebControls.TextBox AvatarHeight;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList EnableUploadedAvatars;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList EnableSelectableAvatars;
        protected System.Web.UI.WebControls.Repeater SelectableAvatars;
        protected System.Web.UI.WebControls.FileUpload SelectablAvatarFileUpload;
        protected CommunityServer.ControlPanel.Controls.ResourceButton UploadButton;
        protected System.Web.UI.HtmlControls.HtmlImage defaultAvatarImage;

        protected override void OnInit(EventArgs e) {
            // Handlers are attached before base.OnInit so that they exist before the Load and
            // postback events fire.
            this.SaveButton.Click += new System.EventHandler(SaveButton_Click);
            this.UploadButton.Click += new System.EventHandler( UploadButton_Click );
            this.Load += new System.EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, System.EventArgs e) {
            // Attached on every load, including postbacks, so that a Delete command from the
            // repeater reaches its handler.
            this.SelectableAvatars.ItemCommand += new RepeaterCommandEventHandler( SelectableAvatars_ItemCommand );
            this.SaveButton.Text = CommunityServer.Components.ResourceManager.GetString("Save");
            
            if (!IsPostBack) {
                JavaScript.RegisterRefresh( this );
                HubConfiguration config = HubConfiguration.Instance( false );
                
                // A file-only configuration hides the whole options area and shows a notice
                // instead; SaveButton_Click also refuses to save in that case.
                if (config.FileOnly) {
                    FOStatus.Visible = true;
                    OptionHolder.Visible = false;
                }

                enableThemes.SelectedValue = config.EnableThemes;
                enableThemeConfiguration.SelectedValue = config.EnableThemeConfiguration;
                EnableAvatars.SelectedValue = config.EnableAvatars;
                AvatarWidth.Text = config.AvatarWidth.ToString();
                AvatarHeight.Text = config.AvatarHeight.ToString();
                EnableUploadedAvatars.SelectedValue = config.EnableUploadedAvatars;
                EnableSelectableAvatars.SelectedValue = config.EnableSelectableAvatars;
                // ResolveUrl turns an application-relative path such as ~/images/x.gif into one
                // the browser can load.
                defaultAvatarImage.Src = this.ResolveUrl( config.DefaultAvatarUrl );
                SelectableAvatars.DataSource = HubSelectableAvatars.GetAvatars();
                SelectableAvatars.DataBind();
            }
            
            // Runs on postbacks too, because the drop-down's items are rebuilt every request
            // rather than restored.
            PopulateDefaultThemes();
        }
        private void PopulateDefaultThemes()
        {
            // The current choice is read before Items.Clear, which would discard it. A postback
            // keeps the user's pick, and a first load uses the saved default.
            string selectedTheme = Page.IsPostBack ? defaultTheme.SelectedValue : HubConfiguration.Instance().DefaultTheme;

            defaultTheme.Items.Clear();

            foreach (ThemeConfiguration themeConfiguration in ThemeConfigurations.GetThemeConfigurations(HubConfiguration.Instance().ThemeLocation))
            {
                string text;

                // Each item's text is an HTML block with the encoded title and preview text. The
                // preview image is drawn at 200 by 150 when one exists; otherwise a localized
                // no-preview message is shown.
                if (!string.IsNullOrEmpty(themeConfiguration.PreviewImageUrl))
                {
                    text = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><img src=\"{2}\" border=\"0\" alt=\"{0}\" width=\"200\" height=\"150\" /></td></tr></table>"
                        , Globals.HtmlEncode(themeConfiguration.ThemeTitle)
                        , Globals.HtmlEncode(themeConfiguration.PreviewText)
                        , this.ResolveUrl(themeConfiguration.PreviewImageUrl));
                }
                else
                {
                    text = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><div>{2}</div></td></tr></table>"
                        , Globals.HtmlEncode(themeConfiguration.ThemeTitle)
                        , Globals.HtmlEncode(themeConfiguration.PreviewText)
                        , CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_ThemeConfiguration_Preview_NoPreviewImage"));
                }

                // The item value is the lowercased theme name, and that value is what
                // SaveButton_Click stores as DefaultTheme.
                this.defaultTheme.Items.Add(new DropDownListItem(text, themeConfiguration.ThemeTitle, themeConfiguration.ThemeName.ToLower()
                    ));
            }

            this.defaultTheme.SelectedValue = selectedTheme;
        }

        private void SelectableAvatars_ItemCommand(object source, RepeaterCommandEventArgs e) {
            // The command argument identifies the avatar to delete; other command names are
            // ignored.
            if( e.CommandName == "Delete" ) {
                HubSelectableAvatars.DeleteAvatar( e.CommandArgument.ToString() );
                Redirect();
            }
        }

        private void UploadButton_Click( object sender, EventArgs e ) {
            // Clicking upload with no file chosen does nothing and stays on the page.
            if( this.SelectablAvatarFileUpload.HasFile ) {
                HubSelectableAvatars.AddAvatar( this.SelectablAvatarFileUpload.FileContent );
                Redirect();
            }
        }

        private void Redirect() {
            // Redirecting to the bare path reloads the page with a GET, so the first-load branch
            // rebinds the avatar list with the change in place.
            this.Response.Redirect( this.Request.Path );
        }

        private void SaveButton_Click(object sender, System.EventArgs e) {
            // Skipping on invalid input matters because the int.Parse calls below throw on
            // non-numeric text. For example, "80" parses to 80, while "abc" would raise an
            // exception.
            if (!Page.IsValid)
                return;

            HubConfiguration config = HubConfiguration.Instance(false);
            if (config.FileOnly)
            {
                return;
            }

            config.EnableThemes = this.enableThemes.SelectedValue;
            config.EnableThemeConfiguration = this.enableThemeConfiguration.SelectedValue;
            config.DefaultTheme = this.defaultTheme.SelectedValue;
            config.EnableAvatars = this.EnableAvatars.SelectedValue;
            config.AvatarHeight = int.Parse( this.AvatarHeight.Text );
            config.AvatarWidth = int.Parse( this.AvatarWidth.Text );
            config.EnableUploadedAvatars = this.EnableUploadedAvatars.SelectedValue;
            config.EnableSelectableAvatars = this.EnableSelectableAvatars.SelectedValue;

            // Nothing is stored until Save, which comes after every field has been assigned; the
            // status message then confirms it.
            config.Save();

            Status.Visible = true;
        }
    }

}
