/*
 * Imports dynamic configuration values from a theme XML document into theme configuration data.
 * For URL properties it stores the downloaded content as a site file and records the app-relative
 * URL of the stored copy.
 */
using System;
using System.Xml;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Components
{
	public class ThemeConfigurationDataImporter : PropertyValueImporter
	{
		#region constructors

		public ThemeConfigurationDataImporter(
			ThemeConfigurationData themeData,
			CSContext csContext)
			: base(themeData)
		{
			_themeData				= themeData;
			_csContext				= csContext;
		}

		#endregion

		#region properties

		public ThemeConfigurationData ThemeConfigurationData
		{
			get { return _themeData; }
		}

		public CSContext CSContext
		{
			get { return _csContext; }
		}
		
		#endregion

		#region methods

		public virtual int Import(XmlDocument doc)
		{
			XmlNode themeNode		= doc.SelectSingleNode("theme");
			if (themeNode == null)
				return 0;
		
			XmlNode dynamicConfigurationNode = themeNode.SelectSingleNode("dynamicConfiguration");
			if (dynamicConfigurationNode == null)
				return 0;

			// Both the theme root and its dynamicConfiguration child must exist; otherwise nothing
			// is imported and 0 is returned.
			return Import(dynamicConfigurationNode);
		}

		#endregion

		#region PropertyValueImporter overrides

		public override void WriteUrlContent(string url, Valbeto.DynamicConfiguration.Components.Property property, byte[] content)
		{
			// Content is stored only for site-level data, meaning a section ID of zero or below,
			// with site file storage on; otherwise the property is left as it was.
			if (ThemeConfigurationData.SectionID <= 0 && CSContext.Config.EnableSiteFileStorage)
			{
				try {
					// uploaded file?
					string fileName		= url;
					// Keeps the last path segment, e.g. "/themes/a/logo%20b.png" gives
					// "logo%20b.png", which is URL-decoded before storing.
					int fileIndex		= fileName.LastIndexOf('/');
					if (fileIndex != -1)
						fileName		= fileName.Substring(fileIndex + 1);

					// add file
					fileName			= SiteFiles.AddFile(content, string.Empty, Globals.UrlDecodeFileComponent(fileName));

					// get uploaded file and set final url
					SiteFile file		= SiteFiles.GetFile(string.Empty, fileName);
					// The name returned by AddFile is used to fetch the stored file. Its full URL
					// then has the lower-cased application path replaced by "~", and a bare "~x"
					// becomes "~/x"; any failure is swallowed, leaving the property unset.
					url					= Globals.FullPath(file.URL).Replace(Globals.FullPath(Globals.ApplicationPath).ToLower(), "~");
					url					= url.StartsWith("~") && !url.StartsWith("~/") ? "~/" + url.Substring(1) : url;
					ThemeConfigurationData.SetUrlValue(property, new Uri(url, UriKind.RelativeOrAbsolute));
				}
				catch
				{
				}
			}
		}

		#endregion

		#region member variables

		private ThemeConfigurationData _themeData;
		private CSContext _csContext;

		#endregion
	}
}
