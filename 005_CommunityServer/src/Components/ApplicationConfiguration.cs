using System;
using System.Web.Caching;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Settings of one application. They are read from the application's section of
	/// communityserver.config; values saved for the site (Save) then replace the file values,
	/// except members marked ReadFromConfigurationFileOnly. One instance per type and site is
	/// cached until the configuration file changes.
	/// </summary>
	[Serializable]
	public abstract class ApplicationConfiguration
	{
		private bool _enabled = true;
		private bool _isAggregatePublicOnly = true;

		/// <summary>
		/// Path of the application's section, for example "CommunityServer/Hub".
		/// </summary>
		protected abstract string ConfigSection { get; }

		public abstract ApplicationType ApplicationType { get; }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Whether the settings come from the configuration file only (the control panel shows them read-only).
		/// </summary>
		public bool FileOnly { get; set; }

		/// <summary>
		/// Whether aggregate lists of the application show public content only.
		/// </summary>
		public virtual bool IsAggregatePublicOnly
		{
			get { return _isAggregatePublicOnly; }
			set { _isAggregatePublicOnly = value; }
		}

		/// <summary>
		/// Reads the attributes of the configuration node; node is null when the file has no
		/// section for the application.
		/// </summary>
		protected virtual void Initialize(XmlNode node)
		{
			if (node == null)
				return;

			XmlAttribute enabled = node.Attributes["enabled"];
			if (enabled != null)
				_enabled = bool.Parse(enabled.Value);

			XmlAttribute aggregatePublicOnly = node.Attributes["aggregatePublicOnly"];
			if (aggregatePublicOnly != null)
				_isAggregatePublicOnly = bool.Parse(aggregatePublicOnly.Value);

			XmlAttribute fileOnly = node.Attributes["fileOnly"];
			if (fileOnly != null)
				FileOnly = bool.Parse(fileOnly.Value);
		}

		private static string CacheKey(Type type, int settingsID)
		{
			return "ApplicationConfiguration:" + type.FullName + ":Site:" + settingsID.ToString();
		}

		/// <summary>
		/// The configuration of the given type for the current site; with useCache false it is read
		/// again from the file and the saved values.
		/// </summary>
		public static ApplicationConfiguration Instance(Type type, bool useCache)
		{
			int settingsID = CSContext.Current.SettingsID;
			string key = CacheKey(type, settingsID);

			ApplicationConfiguration config = useCache ? CSCache.Get(key) as ApplicationConfiguration : null;
			if (config != null)
				return config;

			config = Activator.CreateInstance(type, true) as ApplicationConfiguration;
			config.Initialize(CSConfiguration.GetConfig().GetConfigSection(config.ConfigSection));

			string saved = CommonDataProvider.Instance().GetApplicationConfigurationSettings(config.ApplicationType, settingsID);
			if (!Globals.IsNullorEmpty(saved))
			{
				object savedConfig = Serializer.ConvertToObject(saved, type);
				if (savedConfig != null)
					Merger.Merge(config, savedConfig);
			}

			CSCache.Insert(key, config, new CacheDependency(null, new string[] { CSConfiguration.CacheKey }), CSCache.MinuteFactor * 15);
			return config;
		}

		/// <summary>
		/// Stores the values for the current site and announces the change.
		/// </summary>
		public void Save()
		{
			int settingsID = CSContext.Current.SettingsID;
			CommonDataProvider.Instance().UpdateApplicationConfigurationSettings(ApplicationType, Serializer.ConvertToString(this), settingsID);
			CSCache.Remove(CacheKey(GetType(), settingsID));
			CSEvents.PostConfigurationUpdate(this);
		}
	}
}
