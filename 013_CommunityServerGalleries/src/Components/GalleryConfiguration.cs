using System;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// The Gallery application's settings: the attributes of the "CommunityServer/Gallery" section
	/// of communityserver.config (with its AttachmentSettings and CacheSettings children), then the
	/// values saved for the site. A missing attribute keeps the default below.
	/// </summary>
	[Serializable]
	public class GalleryConfiguration : ApplicationConfiguration
	{
		private static readonly Type thisType = typeof(GalleryConfiguration);

		private GalleryAttachmentSettings _attachmentSettings = new GalleryAttachmentSettings();
		private GalleryCacheSettings _cacheSettings = new GalleryCacheSettings();

		public GalleryConfiguration()
		{
			AggregatePostCount = 25;
			RssDefaultThreadsPerFeed = 20;
			RssCacheWindowInSeconds = 90;
			PopularPostLevelDays = -7;
			PopularPostLevelPosts = 10;
			PopularPostLevelViews = 100;
			DefaultGroupID = -1;
			DefaultTheme = "default";
			ThemeLocation = "~/Themes/Galleries/";
			EnableThemes = true;
			NoFollow = true;
			DiskQuota = -1;
			ImageQuota = -1;
		}

		protected override void Initialize(XmlNode node)
		{
			base.Initialize(node);
			if (node == null)
				return;

			XmlNode child = node.SelectSingleNode("AttachmentSettings");
			if (child != null)
				AttachmentSettings = Serializer.ConvertToObject(child, typeof(GalleryAttachmentSettings)) as GalleryAttachmentSettings;
			child = node.SelectSingleNode("CacheSettings");
			if (child != null)
				CacheSettings = Serializer.ConvertToObject(child, typeof(GalleryCacheSettings)) as GalleryCacheSettings;

			XmlAttributeCollection col = node.Attributes;
			XmlAttribute xn;
			xn = col["aggregatePostCount"]; if (xn != null) AggregatePostCount = int.Parse(xn.Value);
			xn = col["rssDefaultThreadsPerFeed"]; if (xn != null) RssDefaultThreadsPerFeed = int.Parse(xn.Value);
			xn = col["rssCacheWindowInSeconds"]; if (xn != null) RssCacheWindowInSeconds = int.Parse(xn.Value);
			xn = col["popularPostLevelDays"]; if (xn != null) PopularPostLevelDays = int.Parse(xn.Value);
			xn = col["popularPostLevelPosts"]; if (xn != null) PopularPostLevelPosts = int.Parse(xn.Value);
			xn = col["popularPostLevelViews"]; if (xn != null) PopularPostLevelViews = int.Parse(xn.Value);
			xn = col["defaultGroupID"]; if (xn != null) DefaultGroupID = int.Parse(xn.Value);
			xn = col["defaultApplicationKey"]; if (xn != null) DefautApplicationKey = xn.Value;
			xn = col["defaultTheme"]; if (xn != null) DefaultTheme = xn.Value;
			xn = col["themeLocation"]; if (xn != null) ThemeLocation = xn.Value;
			xn = col["enableThemes"]; if (xn != null) EnableThemes = bool.Parse(xn.Value);
			xn = col["autoCreateGallery"]; if (xn != null) AutoCreateGallery = bool.Parse(xn.Value);
			xn = col["createGalleryDirectories"]; if (xn != null) CreateGalleryDirectories = bool.Parse(xn.Value);
			xn = col["noFollow"]; if (xn != null) NoFollow = bool.Parse(xn.Value);
			xn = col["diskQuota"]; if (xn != null) DiskQuota = int.Parse(xn.Value);
			xn = col["imageQuota"]; if (xn != null) ImageQuota = int.Parse(xn.Value);
		}

		[ReadFromConfigurationFileOnly]
		public GalleryAttachmentSettings AttachmentSettings
		{
			get { return _attachmentSettings; }
			set { if (value != null) _attachmentSettings = value; }
		}

		[ReadFromConfigurationFileOnly]
		public GalleryCacheSettings CacheSettings
		{
			get { return _cacheSettings; }
			set { if (value != null) _cacheSettings = value; }
		}

		public int AggregatePostCount { get; set; }
		public int RssDefaultThreadsPerFeed { get; set; }
		public int RssCacheWindowInSeconds { get; set; }
		/// <summary>Added to now: a picture newer than that and over the reply or view level is popular.</summary>
		public int PopularPostLevelDays { get; set; }
		public int PopularPostLevelPosts { get; set; }
		public int PopularPostLevelViews { get; set; }
		public int DefaultGroupID { get; set; }
		/// <summary>The gallery shown where a page names none.</summary>
		public string DefautApplicationKey { get; set; }
		public string DefaultTheme { get; set; }
		public string ThemeLocation { get; set; }
		public bool EnableThemes { get; set; }
		/// <summary>A gallery is created for a user who has none (AutoGalleryCreate).</summary>
		public bool AutoCreateGallery { get; set; }
		public bool CreateGalleryDirectories { get; set; }
		public bool NoFollow { get; set; }

		/// <summary>The site's quotas of a gallery (-1 = none): bytes of pictures, and number of pictures.</summary>
		public int DiskQuota { get; set; }
		public int ImageQuota { get; set; }

		/// <summary>A disk quota as shown to administrators: in KB; "-1" for none.</summary>
		public string GetFormattedDiskQuota(int quota)
		{
			return quota < 0 ? "-1" : (quota / 1024).ToString();
		}

		public string GetFormattedDiskQuota()
		{
			return GetFormattedDiskQuota(DiskQuota);
		}

		public string GetFormattedImageQuota()
		{
			return ImageQuota.ToString();
		}

		/// <summary>The reverse of the formatted quotas: KB to bytes for disk; a negative or empty value is -1 (none).</summary>
		public int ParseQuota(string text, GalleryQuotaType quotaType)
		{
			int value;
			if (!int.TryParse(text == null ? null : text.Trim(), out value) || value < 0)
				return -1;
			return quotaType == GalleryQuotaType.Disk ? value * 1024 : value;
		}

		public static GalleryConfiguration Instance()
		{
			return Instance(true);
		}

		public static GalleryConfiguration Instance(bool useCache)
		{
			return ApplicationConfiguration.Instance(thisType, useCache) as GalleryConfiguration;
		}

		protected override string ConfigSection
		{
			get { return "CommunityServer/Gallery"; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Gallery; }
		}
	}
}
