/*
 * Edits the weblog-wide theme and post-count settings. On the first load the form is filled from
 * the WeblogConfiguration instance. When that configuration is file-only, the options are hidden
 * and a notice is shown instead. The theme drop-down is rebuilt on every request and keeps the
 * posted selection, so its items exist when the save handler runs. Saving writes the fields back,
 * saves the configuration and removes the cached theme manager entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using Valbeto.Glow;
using DropDownList=Valbeto.Glow.DropDownList;
using DropDownListItem=Valbeto.Glow.DropDownListItem;

namespace CommunityServer.ControlPanel.BlogAdmin
{
	public class SkinOptionsPage : BaseBlogAdminPage
	{
		protected YesNoRadioButtonList enableThemes;
		protected YesNoRadioButtonList enableThemeConfiguration;
		protected Valbeto.Glow.DropDownList defaultTheme;
		protected ResourceLinkButton SaveButton;
		protected TextBox aggregatePostSize;
		protected ConfigOKStatusMessage Status;
		protected FileOnlyStatusMessage FOStatus;
		protected System.Web.UI.WebControls.DropDownList Language;
		protected TextBox aggregatePostCount;
		protected TextBox individualPostCount;
		protected TextBox servicePostCountLimit;
		protected PlaceHolder OptionHolder;

		protected override void OnInit(EventArgs e)
		{
			this.SaveButton.Click += SaveButton_Click;
			this.Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Set on every request, postbacks included.
			this.SaveButton.Text = CommunityServer.Components.ResourceManager.GetString("Save");

			if (!IsPostBack)
			{
				WeblogConfiguration cnfg = WeblogConfiguration.Instance(false);
				if (cnfg.FileOnly)
				{
					FOStatus.Visible = true;
					OptionHolder.Visible = false;
				}

				enableThemes.SelectedValue = cnfg.EnableThemes;
				enableThemeConfiguration.SelectedValue = cnfg.EnableThemeConfiguration;
				aggregatePostSize.Text = cnfg.AggregatePostSize.ToString();
				aggregatePostCount.Text = cnfg.AggregatePostCount.ToString();
				individualPostCount.Text = cnfg.IndividualPostCount.ToString();
				servicePostCountLimit.Text = cnfg.ServicePostCountLimit.ToString();
			}
			// Placed outside the IsPostBack check so the items are recreated on postback before
			// SaveButton_Click reads SelectedValue.
			PopulateDefaultThemes();
			
		}

		private void PopulateDefaultThemes()
		{
			// On postback the posted choice is read before Clear wipes the items, and it is
			// reapplied at the end. On the first load the stored default theme is used instead.
			string selectedValue = (Page.IsPostBack ? this.defaultTheme.SelectedValue : WeblogConfiguration.Instance().DefaultTheme);
			defaultTheme.Items.Clear();
			foreach(ThemeConfiguration themeConfiguration in ThemeConfigurations.GetThemeConfigurations(WeblogConfiguration.Instance().ThemeLocation))
			{
				string text;
				// Themes with a preview image get an image cell, and the rest show a resource
				// string in its place. The title and preview text are HTML-encoded because they go
				// into markup.
				if(! string.IsNullOrEmpty(themeConfiguration.PreviewImageUrl))
				{
					text = string.Format(
						@"<table cellpadding=""0"" cellspacing=""0"" border=""0""><tbody><tr valign=""top""><td class=""CommonThemePreviewTextColumn""><h4>{0}</h4><div>{1}</div></td><td class=""CommonThemePreviewImageColumn"" align=""center"" valign=""center""><img src=""{2}"" border=""0"" alt=""{0}"" width=""200"" height=""150"" /></td></tr></table>",
						Globals.HtmlEncode(themeConfiguration.ThemeTitle),
						Globals.HtmlEncode(themeConfiguration.PreviewText),
						ResolveUrl(themeConfiguration.PreviewImageUrl)
						);
				}
				else
				{
					text = string.Format(
						@"<table cellpadding=""0"" cellspacing=""0"" border=""0""><tbody><tr valign=""top""><td class=""CommonThemePreviewTextColumn""><h4>{0}</h4><div>{1}</div></td><td class=""CommonThemePreviewImageColumn"" align=""center"" valign=""center""><div>{2}</div></td></tr></table>",
						Globals.HtmlEncode(themeConfiguration.ThemeTitle),
						Globals.HtmlEncode(themeConfiguration.PreviewText),
						CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_ThemeConfiguration_Preview_NoPreviewImage")
						);
				}
				// The item value is the lowercased theme name, so "MyTheme" is stored and matched
				// as "mytheme".
				defaultTheme.Items.Add(new DropDownListItem(text, themeConfiguration.ThemeTitle, themeConfiguration.ThemeName.ToLower()));
			}
			defaultTheme.SelectedValue = selectedValue; 
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
      if (!Page.IsValid)
        return;

			// Checked again on save, so a file-only configuration is never written even when the
			// form is posted.
			WeblogConfiguration cnfg = WeblogConfiguration.Instance(false);
			if (cnfg.FileOnly)
			{
				return;
			}

			cnfg.EnableThemes = enableThemes.SelectedValue;
			cnfg.EnableThemeConfiguration = enableThemeConfiguration.SelectedValue;
			// int.Parse throws a FormatException on text that isn't a whole number.
			cnfg.AggregatePostCount = int.Parse(this.aggregatePostCount.Text);
			cnfg.IndividualPostCount = int.Parse(this.individualPostCount.Text);
			cnfg.ServicePostCountLimit = int.Parse(this.servicePostCountLimit.Text);
			cnfg.AggregatePostSize = int.Parse(this.aggregatePostSize.Text);
			cnfg.DefaultTheme = defaultTheme.SelectedValue;
			cnfg.Save();

			// Removing this entry makes the next lookup of the theme manager miss the cache.
			CSCache.Remove("WeblogThemeManager");

			// The status message appears only after the configuration has been saved.
			Status.Visible = true;
		}
	}
}
