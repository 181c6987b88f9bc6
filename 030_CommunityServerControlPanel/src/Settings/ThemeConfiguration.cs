/*
 * Edits the theme configuration of the theme chosen in a drop-down, supports a cookie-based
 * preview, and saves the chosen theme as the site default. The theme list is filled in Init from
 * the theme query value, or else from the site default. DataBind then runs on every load and sets
 * the configuration form, links and messages for that theme. The button handlers run after this
 * binding. Save commits the form, stores the site default theme and drops any preview. Preview
 * clones the form data under the cookie's preview ID. Restore clears every property value in the
 * form.
 */
namespace CommunityServer.ControlPanel.Settings
{
	public class ThemeConfiguration : CommunityServer.ControlPanel.UI.BaseSettingsPage
	{
		protected Valbeto.DynamicConfiguration.Controls.ConfigurationForm ConfigurationForm;

		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;

		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton UpdatePreviewButton;

		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton EndPreviewButton;

		protected CommunityServer.ControlPanel.Controls.StatusMessage StatusMessage;

		protected System.Web.UI.WebControls.Literal PreviewMessage;

		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton RestoreDefaultsButton;

		protected System.Web.UI.WebControls.HyperLink ExportConfiguration;

		protected CommunityServer.ControlPanel.Controls.ModalLink ImportButton;

		protected Valbeto.Glow.DropDownList Themes;

		protected System.Web.UI.WebControls.HyperLink OpenPreview;

		protected System.Web.UI.WebControls.Literal ThemeName;

		protected System.Web.UI.WebControls.Literal ThemePreviewText;

		protected System.Web.UI.WebControls.Image ThemePreviewImage;

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// Binding runs on postbacks too, so the form holds the selected theme's data before
			// any click handler reads it.
			this.DataBind();
		}

		public override void DataBind()
		{
			// The returned data is used without a null check. Its ThemeConfiguration supplies the
			// title, preview text and image shown beside the form.
			CommunityServer.Components.ThemeConfigurationData themeConfigurationData = CommunityServer.Components.ThemeConfigurationDatas.GetThemeConfigurationData(this.Themes.SelectedValue, false);
			this.ConfigurationForm.ConfigurationData = themeConfigurationData;
			this.ThemeName.Text = this.Server.HtmlEncode(themeConfigurationData.ThemeConfiguration.ThemeTitle);
			this.ThemePreviewText.Text = this.Server.HtmlEncode(themeConfigurationData.ThemeConfiguration.PreviewText);
			if (string.IsNullOrEmpty(themeConfigurationData.ThemeConfiguration.PreviewImageUrl))
			{
				this.ThemePreviewImage.Visible = false;
			}
			else
			{
				this.ThemePreviewImage.ImageUrl = themeConfigurationData.ThemeConfiguration.PreviewImageUrl;
			}
			// The flag is true when any property group is visible, meaning the theme has something
			// to configure. Import, restore and export are shown only in that case.
			bool flag = false;
			if (this.ConfigurationForm.ConfigurationData.PropertyGroups != null)
			{
				// The loop walks a copy of the property groups and stops at the first visible one.
				System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.PropertyGroup>.Enumerator enumerator = new System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.PropertyGroup>(this.ConfigurationForm.ConfigurationData.PropertyGroups).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Valbeto.DynamicConfiguration.Components.PropertyGroup current = enumerator.Current;
						if (current.Visible)
						{
							flag = true;
							break;
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
			}
			this.ImportButton.Visible = flag;
			this.RestoreDefaultsButton.Visible = flag;
			this.ExportConfiguration.Visible = flag;
			if (flag)
			{
				// For a configurable theme, changing the drop-down first asks the user to confirm.
				// On OK, the browser goes to this page with the new theme in the query string, for
				// example ThemeConfiguration.aspx?theme= plus the chosen value. On cancel, the
				// drop-down is set back to the theme currently shown.
				this.Themes.Attributes["onchange"] = string.Format("if (window.confirm('{0}')) {{ window.location = '{1}?theme=' + {2}.GetValue(); }} else {{ {3}.SetValue('{4}'); }}", new object[]
				{
					CommunityServer.Components.JavaScript.Encode(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfiguration_ThemeName_Warning")),
					this.ResolveUrl("~/ControlPanel/Settings/ThemeConfiguration.aspx"),
					this.Themes.ClientID,
					this.Themes.ClientID,
					this.Themes.SelectedValue
				});
			}
			else
			{
				// For a theme with nothing to configure, no changes can be lost, so the page is
				// reloaded for the new theme at once.
				this.Themes.Attributes["onchange"] = string.Format("window.location = '{0}?theme=' + {1}.GetValue();", this.ResolveUrl("~/ControlPanel/Settings/ThemeConfiguration.aspx"), this.Themes.ClientID);
			}
			// Both links carry the URL-encoded theme value, so import and export act on the theme
			// being shown.
			this.ImportButton.Url = "~/ControlPanel/Settings/ThemeConfigurationImport.aspx?theme=" + this.Server.UrlEncode(this.Themes.SelectedValue);
			this.ExportConfiguration.NavigateUrl = "~/ControlPanel/Settings/ThemeConfigurationExport.ashx?theme=" + this.Server.UrlEncode(this.Themes.SelectedValue);
			// The status message is hidden on every bind. SaveButton_Click runs after Load and
			// turns it back on when a save succeeds.
			this.StatusMessage.Visible = false;
			this.UpdateMessages(CommunityServer.Components.ThemeConfigurationDatas.GetPreviewCookie(this.Context));
			base.DataBind();
		}

		protected void UpdateMessages(CommunityServer.Components.ThemeConfigurationPreviewCookie cookie)
		{
			// While a preview is active, the preview button reads as an update, the end-preview
			// button appears, and a link to the site home page opens the preview. Otherwise the
			// start texts are shown and both are hidden.
			if (cookie.IsPreviewing())
			{
				this.PreviewMessage.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfiguration_Preview_UpdateDescription");
				this.UpdatePreviewButton.ResourceName = "CP_ThemeConfiguration_UpdatePreview";
				this.EndPreviewButton.Visible = true;
				this.OpenPreview.Visible = true;
				this.OpenPreview.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().Home;
				return;
			}
			this.PreviewMessage.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfiguration_Preview_StartDescription");
			this.UpdatePreviewButton.ResourceName = "CP_ThemeConfiguration_StartPreview";
			this.EndPreviewButton.Visible = false;
			this.OpenPreview.Visible = false;
		}

		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			this.UpdatePreviewButton.Click += new System.EventHandler(this.UpdatePreviewButton_Click);
			this.EndPreviewButton.Click += new System.EventHandler(this.EndPreviewButton_Click);
			this.RestoreDefaultsButton.Click += new System.EventHandler(this.RestoreDefaultsButton_Click);
			// The confirm result is returned from onclick, so cancelling the dialog stops the
			// postback and the restore handler never runs.
			this.RestoreDefaultsButton.Attributes.Add("onclick", "return window.confirm('" + CommunityServer.Components.JavaScript.Encode(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfiguration_RestoreDefaultsWarning")) + "');");
			// The list is filled during Init so its selection is in place before OnLoad, where
			// DataBind reads Themes.SelectedValue.
			this.PopulateWithThemes(this.Themes);
		}

		private void EndPreviewButton_Click(object sender, System.EventArgs e)
		{
			CommunityServer.Components.ThemeConfigurationPreviewCookie previewCookie = CommunityServer.Components.ThemeConfigurationDatas.GetPreviewCookie(this.Context);
			// Only an active preview has stored data and a cookie entry to remove. In either case
			// the messages are refreshed.
			if (previewCookie.IsPreviewing())
			{
				CommunityServer.Components.ThemeConfigurationDatas.Delete(this.Themes.SelectedValue, previewCookie.PreviewID);
				previewCookie.RemovePreview();
				CommunityServer.Components.ThemeConfigurationDatas.UpdatePreviewCookie(this.Context, previewCookie);
			}
			this.UpdateMessages(previewCookie);
		}

		private void UpdatePreviewButton_Click(object sender, System.EventArgs e)
		{
			CommunityServer.Components.ThemeConfigurationPreviewCookie previewCookie = CommunityServer.Components.ThemeConfigurationDatas.GetPreviewCookie(this.Context);
			// The form is committed with false, and the data is cloned. The preview ID is set on
			// the clone, so the form's own data object keeps its preview ID unchanged.
			this.ConfigurationForm.Commit(false);
			CommunityServer.Components.ThemeConfigurationData themeConfigurationData = this.ConfigurationForm.ConfigurationData.Clone() as CommunityServer.Components.ThemeConfigurationData;
			// If the clone is not theme configuration data, nothing is stored and the cookie is
			// left as it is. Only the messages are refreshed.
			if ((object)themeConfigurationData != null)
			{
				previewCookie.SetPreviewTheme(this.Themes.SelectedValue);
				themeConfigurationData.PreviewID = previewCookie.PreviewID;
				CommunityServer.Components.ThemeConfigurationDatas.Update(themeConfigurationData);
				CommunityServer.Components.ThemeConfigurationDatas.UpdatePreviewCookie(this.Context, previewCookie);
			}
			this.UpdateMessages(previewCookie);
		}

		private void RestoreDefaultsButton_Click(object sender, System.EventArgs e)
		{
			CommunityServer.Components.ThemeConfigurationData themeConfigurationData = this.ConfigurationForm.ConfigurationData as CommunityServer.Components.ThemeConfigurationData;
			if ((object)themeConfigurationData != null)
			{
				System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.PropertyGroup>.Enumerator enumerator = new System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.PropertyGroup>(themeConfigurationData.PropertyGroups).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Valbeto.DynamicConfiguration.Components.PropertyGroup current = enumerator.Current;
						System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.Property>.Enumerator enumerator2 = new System.Collections.Generic.List<Valbeto.DynamicConfiguration.Components.Property>(current.GetAllProperties()).GetEnumerator();
						try
						{
							while (enumerator2.MoveNext())
							{
								Valbeto.DynamicConfiguration.Components.Property current2 = enumerator2.Current;
								// Every property of every group, visible or not, has its value
								// cleared. Nothing is stored here. The controls are then reloaded
								// to show the cleared values.
								themeConfigurationData.ClearValue(current2);
							}
						}
						finally
						{
							enumerator2.Dispose();
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
			}
			this.ConfigurationForm.ReloadControlValuesFromConfigurationData();
		}

		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			// The form is committed before the site default theme is set. The selected theme is
			// saved as the site default even if the user only meant to edit its settings.
			this.ConfigurationForm.Commit();
			CommunityServer.Components.SiteSettings siteSettings = base.CurrentCSContext.SiteSettings;
			siteSettings.DefaultTheme = this.Themes.SelectedValue;
			CommunityServer.Components.SiteSettingsManager.Save(siteSettings);
			CommunityServer.Components.ThemeConfigurationPreviewCookie previewCookie = CommunityServer.Components.ThemeConfigurationDatas.GetPreviewCookie(this.Context);
			// This uses the same preview clean-up as EndPreviewButton_Click, so any preview data
			// for the selected theme is deleted once the real settings are saved.
			if (previewCookie.IsPreviewing())
			{
				CommunityServer.Components.ThemeConfigurationDatas.Delete(this.Themes.SelectedValue, previewCookie.PreviewID);
				previewCookie.RemovePreview();
				CommunityServer.Components.ThemeConfigurationDatas.UpdatePreviewCookie(this.Context, previewCookie);
			}
			this.UpdateMessages(previewCookie);
			this.StatusMessage.ResourceName = "CP_Config_OK";
			this.StatusMessage.Success = true;
			this.StatusMessage.Visible = true;
		}

		public void PopulateWithThemes(Valbeto.Glow.DropDownList list)
		{
			// A theme value in the query string, set by the drop-down's onchange script, wins over
			// the site's default theme.
			string text = this.Request.QueryString["theme"] ?? base.CurrentCSContext.SiteSettings.DefaultTheme;
			list.Items.Clear();
			foreach (CommunityServer.Components.ThemeConfiguration current in CommunityServer.Components.ThemeConfigurations.GetThemeConfigurations())
			{
				string text2;
				if (!string.IsNullOrEmpty(current.PreviewImageUrl))
				{
					// Each item's text is an HTML table with the encoded title and preview text.
					// It also shows the preview image at 200 by 150 or, when no image URL is set,
					// a resource message.
					text2 = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><img src=\"{2}\" border=\"0\" alt=\"{0}\" width=\"200\" height=\"150\" /></td></tr></table>", CommunityServer.Components.Globals.HtmlEncode(current.ThemeTitle), CommunityServer.Components.Globals.HtmlEncode(current.PreviewText), this.ResolveUrl(current.PreviewImageUrl));
				}
				else
				{
					text2 = string.Format("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tbody><tr valign=\"top\"><td class=\"CommonThemePreviewTextColumn\"><h4>{0}</h4><div>{1}</div></td><td class=\"CommonThemePreviewImageColumn\" align=\"center\" valign=\"center\"><div>{2}</div></td></tr></table>", CommunityServer.Components.Globals.HtmlEncode(current.ThemeTitle), CommunityServer.Components.Globals.HtmlEncode(current.PreviewText), CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfiguration_Preview_NoPreviewImage"));
				}
				// The item value is the lowercase theme name, and that value is what DataBind
				// passes when loading configuration data.
				list.Items.Add(new Valbeto.Glow.DropDownListItem(text2, current.ThemeTitle, current.ThemeName.ToLower()));
			}
			list.SelectedValue = text;
		}
	}
}
