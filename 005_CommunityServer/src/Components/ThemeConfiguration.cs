namespace CommunityServer.Components
{
	using System.Collections.Generic;
	using Valbeto.DynamicConfiguration.Components;
	using System.Xml;

	/// <summary>
	/// Holds meta-information about a theme such as its title, preview and configuration
	/// </summary>
	public class ThemeConfiguration
	{
		private string _path;
		private string _themeName;
		private Dictionary<ApplicationType, object> _applicationConfiguration;
		private PropertyGroup[] _propertyGroups;
		private string _previewImageUrl;
		private string _previewText;
		private string _themeTitle;


		/// <summary>
		/// Builds an empty configuration with no groups, previews or title.
		/// </summary>
		public ThemeConfiguration(string themeName, string path)
		{
			_path = path;
			_themeName = themeName;
			_applicationConfiguration = new Dictionary<ApplicationType, object>();
			_propertyGroups = new PropertyGroup[0];
			_previewImageUrl = string.Empty;
			_previewText = string.Empty;
			_themeTitle = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of ThemeConfiguration with the given theme's XML
		/// </summary>
		public ThemeConfiguration(string themeName, string path, XmlDocument doc)
		{
			_path = path;
			_themeName = themeName;

			XmlNode node = doc.SelectSingleNode("Theme");
			if (node != null)
			{
				_previewImageUrl = node.Attributes["previewImageUrl"] == null ? string.Empty : node.Attributes["previewImageUrl"].Value;
				_previewText = node.Attributes["previewText"] == null ? string.Empty : node.Attributes["previewText"].Value;
				_themeTitle = node.Attributes["title"] == null ? string.Empty : node.Attributes["title"].Value;
			}

			node = doc.SelectSingleNode("Theme/Configuration");

			_applicationConfiguration = new Dictionary<ApplicationType, object>();

			if (node != null)
			{
				object csExperienceConfiguration;
				foreach(CSApplicationData application in ApplicationSet.Applications)
				{
					csExperienceConfiguration = application.ParseThemeConfiguration(node);
					if (csExperienceConfiguration != null)
					{
						_applicationConfiguration[application.ApplicationType] = csExperienceConfiguration;
					}

				}
				
			}

			node = doc.SelectSingleNode("Theme/DynamicConfiguration");
			if (node != null)
			{
				_propertyGroups = PropertyGroup.ParseAll(node.ChildNodes);
			}
			else
			{
				_propertyGroups = new PropertyGroup[0];
			}

		}

		/// <summary>
		/// File path to the theme
		/// </summary>
		public string Path {
			get { return _path; }
		}

		/// <summary>
		/// The name of the theme (just the directory name)
		/// </summary>
		public string ThemeName {
			get { return _themeName; }
		}

		/// <summary>
		/// Returns configuration settings for various CS applications
		/// </summary>
		public Dictionary<ApplicationType, object> ApplicationConfiguration {
			get { return _applicationConfiguration; }
		}

		/// <summary>
		/// Theme setting groups
		/// </summary>
		public PropertyGroup[] PropertyGroups {
			get { return _propertyGroups; }
		}

		/// <summary>
		/// Url to a preview image
		/// </summary>
		public string PreviewImageUrl {
			get { return _previewImageUrl; }
		}

		/// <summary>
		/// Text below the preview image
		/// </summary>
		public string PreviewText {
			get { return _previewText; }
		}

		/// <summary>
		/// User friendly theme name
		/// </summary>
		public string ThemeTitle {
			// Falls back to the directory name when no title was given.
			get { return string.IsNullOrEmpty(_themeTitle) ?  ThemeName : _themeTitle; }
		}

	}

}
