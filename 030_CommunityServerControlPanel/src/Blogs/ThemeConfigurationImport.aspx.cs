/*
 * Imports theme configuration values from an uploaded XML file. The click handler parses the
 * upload and picks which stored theme configuration to update from the theme, SectionID and
 * appType query values. It hands the document to ThemeConfigurationDataImporter and commits the
 * result. Any exception shows a failed status with its message, while success shows an alert with
 * the import count and closes the parent modal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Hubs.Components;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel.Blogs {

	public class ThemeConfigurationImport : BaseBlogPage {

		protected ResourceLinkButton ImportButton;
		protected HtmlInputFile File;
		protected StatusMessage StatusMessage;

		protected CSContext csContext = CSContext.Current;

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_ThemeConfigurationImport_Title"), Context);
			ImportButton.Click += new EventHandler(ImportButton_Click);
			// Accept only hints the browser's file picker and does not restrict what is posted.
			File.Accept = "text/xml";
		}

		private void ImportButton_Click(object sender, EventArgs e) {
			if (File.PostedFile == null)
				return;

			int importedCount = 0;
			ThemeConfigurationData data = null;

			try {
				XmlDocument document = new XmlDocument();
				// With a null XmlResolver, external DTDs and entities are not fetched while
				// loading.
				document.XmlResolver = null;
				document.Load(File.PostedFile.InputStream);

				// With no theme in the query, the site's default theme is used.
				string themeName = Request.QueryString["theme"] ?? csContext.SiteSettings.DefaultTheme;
				// Only a positive SectionID is kept. Zero, negative or missing values become -1,
				// which sends the code to the site-wide branch below.
				int sectionID = csContext.GetIntFromQueryString("SectionID", -1) > 0 ? csContext.GetIntFromQueryString("SectionID", -1) : -1;
				// Parsing is case-insensitive and defaults to "Unknown". A name that is not an
				// enum member throws and is reported by the catch below.
				ApplicationType applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), Request.QueryString["appType"] ?? "Unknown", true);

				// A Hub or Weblog with a section uses that application's theme location; every
				// other case loads the theme without a section.
				if (applicationType == ApplicationType.Hub && sectionID > -1) {
					data = ThemeConfigurationDatas.GetThemeConfigurationData(themeName, HubConfiguration.Instance().ThemeLocation, sectionID, false);
				} else if (applicationType == ApplicationType.Weblog && sectionID > -1) {
					data = ThemeConfigurationDatas.GetThemeConfigurationData(themeName, WeblogConfiguration.Instance().ThemeLocation, sectionID, false);
				} else {
					data = ThemeConfigurationDatas.GetThemeConfigurationData(themeName, false);
				}

				if (data != null) {
					CommunityServer.Components.ThemeConfigurationDataImporter importer = new CommunityServer.Components.ThemeConfigurationDataImporter(data, csContext);
					importedCount = importer.Import(document);
					// Commit runs only after the importer has applied the document.
					data.Commit();
				}
			} catch (Exception ex) {
				StatusMessage.Visible = true;
				StatusMessage.Success = false;
				StatusMessage.Text = string.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_ThemeConfigurationImport_Error"), ex.Message);
				return;
			}

			// When no configuration was found, nothing is shown at all.
			if (data != null) {
				ClientScript.RegisterStartupScript(GetType(), "startup", "<script type=\"text/javascript\">\n// <![CDATA[\nalert('" + JavaScript.Encode(string.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ThemeConfigurationImport_Success"), importedCount, data.ThemeName)) + "'); window.parent.Valbeto_Modal.Close(true);\n// ]]>\n</script>");
			}
		}
	}
}
