/*
 * Imports theme configuration values from an uploaded XML file. The query string chooses the
 * theme, the application type and optionally a section; together they select the
 * ThemeConfigurationData to fill. The importer applies the document and the data is committed,
 * then the user sees the number of imported items before the parent modal closes. Any exception
 * during loading or importing is shown as an error message instead.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Settings
{
	public class ThemeConfigurationImport : BaseSettingsPage
	{
		protected CSContext csContext = CSContext.Current;
		protected Controls.ResourceLinkButton ImportButton;
		protected HtmlInputFile File;
		protected Controls.StatusMessage StatusMessage;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfigurationImport_Title"), this.Context);
			ImportButton.Click += new EventHandler(ImportButton_Click);
			File.Accept = "text/xml";
		}

		void ImportButton_Click(object sender, EventArgs e)
		{
			if (File.PostedFile == null)
				return;

			int successfulImports = 0;
			ThemeConfigurationData data = null;

			try
			{
				XmlDocument doc = new XmlDocument();
				// A null XmlResolver stops the parser from fetching external DTDs or entities
				// while it loads the upload.
				doc.XmlResolver = null;
				doc.Load(File.PostedFile.InputStream);

				string theme = Request.QueryString["theme"] ?? csContext.SiteSettings.DefaultTheme;
				// Only a positive SectionID is kept. SectionID=0 and a missing value both give -1,
				// which falls through to the site-level data.
				int sectionId = csContext.GetIntFromQueryString("SectionID", -1) > 0 ? csContext.GetIntFromQueryString("SectionID", -1) : -1;

				// The appType name is matched ignoring case and defaults to Unknown; an
				// unrecognised name makes Enum.Parse throw, and the catch below reports it.
				ApplicationType applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), Request.QueryString["appType"] ?? "Unknown", true);

				if (applicationType == ApplicationType.Hub && sectionId > -1)
				{
					data = ThemeConfigurationDatas.GetThemeConfigurationData(theme, HubConfiguration.Instance().ThemeLocation, sectionId, false);
				}
				else if (applicationType == ApplicationType.Weblog && sectionId > -1)
				{
					data = ThemeConfigurationDatas.GetThemeConfigurationData(theme, WeblogConfiguration.Instance().ThemeLocation, sectionId, false);
				}
				else
				{
					data = ThemeConfigurationDatas.GetThemeConfigurationData(theme, false);
				}

				if (data != null)
				{
					ThemeConfigurationDataImporter importer = new ThemeConfigurationDataImporter(data, csContext);
					successfulImports = importer.Import(doc);

					//save the configuration data
					data.Commit();
				}
			}
			catch (Exception ex)
			{
				StatusMessage.Visible = true;
				StatusMessage.Success = false;
				StatusMessage.Text = String.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfigurationImport_Error"), ex.Message);

				return;
			}

			// On success the message is JavaScript-encoded before it goes into the alert string,
			// and then the parent window's modal is closed with true.
			if (data != null)
			{
				Page.ClientScript.RegisterStartupScript(this.GetType(),
							"startup",
							"<script type=\"text/javascript\">\n" +
							"// <![CDATA[\n" +
							"alert('" + JavaScript.Encode(String.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfigurationImport_Success"), successfulImports, data.ThemeName)) + "'); window.parent.Valbeto_Modal.Close(true);" +
							"\n// ]]>\n" +
							"</script>"
				);
			}
		}

	}
}
