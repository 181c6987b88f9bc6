/*
 * Holds the media gallery application's settings, loaded through the shared application
 * configuration machinery from the CommunityServer/MediaGalleries section. GetConfig and Instance
 * return the instance that ApplicationConfiguration.Instance builds for this type, either cached
 * or fresh. Initialize fills the attachment settings and the aggregate post count from the XML
 * node after the base class has run. Most settings are plain fields with defaults. The two quotas
 * clamp what they receive, and DefaultViewType is checked against the current theme configuration
 * each time it is read.
 */
namespace CommunityServer.MediaGalleries.Components
{
	using System.Xml;
	using System;
	using CommunityServer.Components;

	public class MediaGalleryConfiguration : ApplicationKeyApplicationConfiguration
	{
		/// <summary>
		/// Type key passed to ApplicationConfiguration.Instance so that it builds and caches this
		/// subclass.
		/// </summary>
		private static readonly Type thisType = typeof(MediaGalleryConfiguration);
		
		#region Instance Variables
		
		private MediaGalleryAttachmentSettings _fileSettings;
		private int _RssCacheWindowInSeconds = 90;
		private int _RssDefaultThreadsPerFeed = 15;
		private int aggregatePostCount = 25;
		private int _PopularPostLevelPosts = 15;
		private int _PopularPostLevelViews = 200;
		private int _PopularPostLevelDays = 3;
		private bool _EnableDuplicatePosts = false;
		private int _DuplicatePostIntervalInMinutes = 15;
		/// <summary>
		/// -1 is both the default and the lowest value the quota setters keep.
		/// </summary>
		private long _totalFileSizeQuota = -1;
		private int _fileCountQuota = -1;
        private string _defaultViewType = string.Empty;
        private bool _enableOverrideViewType = true;
		private bool _aggPublicOnly;

		#endregion

		#region Properties

		[ReadFromConfigurationFileOnly]
		public MediaGalleryAttachmentSettings AttachmentSettings
		{
			get
			{
				return _fileSettings;
			}
			set
			{
				_fileSettings = value;
			}
		}

		public int RssCacheWindowInSeconds
		{
			get
			{
				return _RssCacheWindowInSeconds;
			}
			set
			{
				_RssCacheWindowInSeconds = value;
			}
		}

		public int RssDefaultThreadsPerFeed
		{
			get
			{
				return _RssDefaultThreadsPerFeed;
			}
			set
			{
				_RssDefaultThreadsPerFeed = value;
			}
		}

		public int AggregatePostCount
		{
			get
			{
				return aggregatePostCount;
			}
			set
			{
				aggregatePostCount = value;
			}
		}

		public int PopularPostLevelPosts
		{
			get
			{
				return _PopularPostLevelPosts;
			}
			set
			{
				_PopularPostLevelPosts = value;
			}
		}

		public int PopularPostLevelViews
		{
			get
			{
				return _PopularPostLevelViews;
			}
			set
			{
				_PopularPostLevelViews = value;
			}
		}

		public int PopularPostLevelDays
		{
			get
			{
				return _PopularPostLevelDays;
			}
			set
			{
				_PopularPostLevelDays = value;
			}
		}

		public bool EnableDuplicatePosts
		{
			get
			{
				return _EnableDuplicatePosts;
			}
			set
			{
				_EnableDuplicatePosts = value;
			}
		}

		public int DuplicatePostIntervalInMinutes
		{
			get
			{
				return _DuplicatePostIntervalInMinutes;
			}
			set
			{
				_DuplicatePostIntervalInMinutes = value;
			}
		}

		public long TotalFileSizeQuota
		{
			get
			{
				return _totalFileSizeQuota;
			}
			set
			{
				// Anything below -1 is raised to -1, so -5 is stored as -1, while 0 and positive
				// sizes are kept as given.
				if (value < -1)
				{
					value = -1;
				}
				_totalFileSizeQuota = value;
			}
		}

		public int FileCountQuota
		{
			get
			{
				return _fileCountQuota;
			}
			set
			{
				// Same clamp as TotalFileSizeQuota: values under -1 become -1.
				if (value < -1)
				{
					value = -1;
				}
				_fileCountQuota = value;
			}
		}

        /// <summary>
        /// The stored value is only a request. It is returned when the current theme supports view
        /// types and accepts it; otherwise the theme's default view type name is returned, or an
        /// empty string when the theme has no view types. Setting an unknown name therefore reads
        /// back as the theme default.
        /// </summary>
        public string DefaultViewType
        {
            get
            {
                MediaGalleryThemeConfiguration themeConfig = MediaGalleryThemeConfiguration.Instance();
                if (themeConfig.SupportsViewTypes)
                {
                    if (themeConfig.IsValidMediaGalleryViewType(_defaultViewType))
                        return _defaultViewType;
                    else
                        return themeConfig.DefaultMediaGalleryViewType.Name;
                }
                else
                    return string.Empty; // theme doesn't support it
            }
            set { _defaultViewType = value; }
        }

        public bool EnableOverrideViewType
        {
            get
            {
                return _enableOverrideViewType;
            }
            set
            {
                _enableOverrideViewType = value;
            }
        }

		#endregion

		#region Constructors
		public MediaGalleryConfiguration()
		{
		}
		#endregion

		#region GetConfig Methods

		/// <summary>
		/// Gets the current MediaGalleryConfiguration object.
		/// </summary>
		/// <returns></returns>
		public static MediaGalleryConfiguration GetConfig()
		{
			return GetConfig(true);
		}

		/// <summary>
		/// Gets the current MediaGalleryConfiguration object.
		/// </summary>
		/// <returns></returns>
		public static MediaGalleryConfiguration Instance()
		{
			return GetConfig(true);
		}

		/// <summary>
		/// Gets the current MediaGalleryConfiguration object.
		/// </summary>
		/// <param name="useCache">Indicates whether to use the cached version of the configuration object or a fresh copy from the database.</param>
		/// <returns></returns>
		public static MediaGalleryConfiguration GetConfig(bool useCache)
		{
			// The as-cast yields null if the shared factory returns some other type for this key.
			return ApplicationConfiguration.Instance(thisType, useCache) as MediaGalleryConfiguration;
		}
		#endregion

		protected override string ConfigSection
		{
			get { return "CommunityServer/MediaGalleries"; }
		}

		protected override void Initialize(XmlNode node)
		{
			// The base class reads the shared application settings; only the attachment settings
			// and aggregatePostCount are read here.
			base.Initialize(node);

			if (node != null)
			{
				XmlNode fileSettingsNode = node.SelectSingleNode("AttachmentSettings");
				// The AttachmentSettings child element is deserialized into the settings object;
				// when node is null this is skipped and AttachmentSettings stays null.
				AttachmentSettings = Serializer.ConvertToObject(fileSettingsNode, typeof(MediaGalleryAttachmentSettings)) as MediaGalleryAttachmentSettings;
				
				XmlAttributeCollection attributes = node.Attributes;
				if (attributes["aggregatePostCount"] != null)
				{
					// int.Parse throws on a non-numeric attribute; when the attribute is absent
					// the field keeps its prior value.
					aggregatePostCount = int.Parse(attributes["aggregatePostCount"].Value);
				}
			}
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.MediaGallery; }
		}

		public override bool IsAggregatePublicOnly
		{
			get
			{
				return _aggPublicOnly;
			}
			set
			{
				_aggPublicOnly = value;
			}
		}
	}
}
