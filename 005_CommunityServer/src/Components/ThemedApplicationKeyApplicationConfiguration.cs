/*
 * Holds theme-related settings for an application configuration, each starting at a field default
 * and optionally replaced by an attribute of the configuration XML node. Subclasses supply the
 * default theme location through ThemeLocationDefault, which Initialize calls after the base
 * initialization and before reading attributes, so a themeLocation attribute wins over it. With a
 * null node only the defaults apply.
 */
using System.Web;
using System.Xml;
using System.Web.Caching;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public abstract class ThemedApplicationKeyApplicationConfiguration : ApplicationKeyApplicationConfiguration
	{
		#region Private Member Variables

		protected bool _enableThemes = true;
		protected bool _enableThemeConfiguration = true;
		private bool _noFollow = true;		
		protected bool _enableSkinCache = true;
		protected string _defaultTemplate = "hawaii";
		protected string _baseTemplate = "default";
		protected string _themeLocation;

		#endregion		
		#region Required abstract methods

		/// <summary>
		/// Called once per Initialize, before any attribute is read; its result stays when the node
		/// is null or lacks a themeLocation attribute.
		/// </summary>
		protected abstract string ThemeLocationDefault();

		#endregion
		#region Public Properties

		public bool EnableThemes
		{
			get
			{
				return _enableThemes;
			}
			set
			{
				_enableThemes = value;
			}
		}

		/// <summary>
		/// No attribute in Initialize sets this; it changes only through the setter.
		/// </summary>
		public bool EnableThemeConfiguration
		{
			get
			{
				return _enableThemeConfiguration;
			}
			set
			{
				_enableThemeConfiguration = value;
			}
		}

		[ReadFromConfigurationFileOnly]
		public bool NoFollow
		{
			get
			{
				return _noFollow;
			}
			set
			{
				_noFollow = value;
			}
		}

		public string ThemeLocation
		{
			get
			{
				return _themeLocation;
			}
			set
			{
				_themeLocation = value;
			}
		}

		/// <summary>
		/// Read-only here; it changes only through the enableSkinCache attribute in Initialize.
		/// </summary>
		public bool EnableSkinCache
		{
			get
			{
				return _enableSkinCache;
			}
		}

		/// <summary>
		/// Backed by _defaultTemplate, which starts as hawaii unless a defaultTheme attribute
		/// replaces it.
		/// </summary>
		public string DefaultTheme
		{
			get
			{
				return _defaultTemplate;
			}
			set
			{
				_defaultTemplate = value;
			}
		}

		[ReadFromConfigurationFileOnly]
		public string BaseTheme
		{
			get
			{
				return _baseTemplate;
			}
			set
			{
				_baseTemplate = value;
			}
		}

		#endregion
		#region Initialize

		protected override void Initialize(XmlNode node)
		{
			base.Initialize (node);
			_themeLocation = ThemeLocationDefault();

			if (node != null)
			{
				XmlAttribute enableThemesAttr = node.Attributes["enableThemes"];
				if (enableThemesAttr != null)
				{
					// bool.Parse accepts only true or false, ignoring case and surrounding
					// whitespace, and throws FormatException otherwise, so a value such as yes or
					// 1 stops initialization.
					_enableThemes = bool.Parse(enableThemesAttr.Value);
				}

				XmlAttribute enableSkinCacheAttr = node.Attributes["enableSkinCache"];
				if (enableSkinCacheAttr != null)
				{
					_enableSkinCache = bool.Parse(enableSkinCacheAttr.Value);
				}

				XmlAttribute defaultTheme = node.Attributes["defaultTheme"];
				if (defaultTheme != null)
				{
					_defaultTemplate = defaultTheme.Value;
				}

				XmlAttribute baseTheme = node.Attributes["baseTheme"];
				if (baseTheme != null)
				{
					_baseTemplate = baseTheme.Value;
				}

				XmlAttribute themeLocation = node.Attributes["themeLocation"];
				if (themeLocation != null)
				{
					_themeLocation = themeLocation.Value;
				}

				XmlAttribute noFollowAttr = node.Attributes["noFollow"];
				if (noFollowAttr != null)
				{
					_noFollow = bool.Parse(noFollowAttr.Value);
				}
			}
		}

		#endregion
	}
}
