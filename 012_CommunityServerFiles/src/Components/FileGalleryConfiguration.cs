/*
 * Holds the file gallery settings, each backed by a field with a built-in default, and loads them
 * from the CommunityServer/FileGalleries configuration section. GetConfig and Instance ask the
 * base ApplicationConfiguration for the object registered under this type, using the cache unless
 * GetConfig(false) is called. Initialize receives the section's XML node. After the base class
 * initializes from that node, the method explicitly reads only the AttachmentSettings child and
 * the aggregatePostCount attribute. The other properties keep the defaults below unless they are
 * changed through their setters or by the base initialization.
 */
using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	public class FileGalleryConfiguration : ApplicationKeyApplicationConfiguration
	{
		

		#region Config properties

		FileGalleryAttachmentSettings _fileSettings;

		/// <summary>
		/// Defaults used when nothing else sets them: a 90-second RSS cache window and 15 entries
		/// per feed.
		/// </summary>
		int _RssCacheWindowInSeconds = 90;
		int _RssDefaultThreadsPerFeed = 15;

		/// <summary>
		/// Default of 25. Initialize replaces it when the section node has an aggregatePostCount
		/// attribute.
		/// </summary>
		int aggregatePostCount = 25;
		
		/// <summary>
		/// Default popular-post thresholds of 15 posts, 200 views and 3 days, exposed through the
		/// PopularPostLevel properties.
		/// </summary>
		int _PopularPostLevelPosts = 15;
		int _PopularPostLevelViews = 200;
		int _PopularPostLevelDays = 3;

		/// <summary>
		/// The duplicate-post check is off by default. Its interval defaults to 15 minutes.
		/// </summary>
		bool _EnableDuplicatePosts = false;
		int _DuplicatePostIntervalInMinutes = 15;

		/// <summary>
		/// Marked as readable only from the configuration file. Initialize fills it from the
		/// AttachmentSettings child node.
		/// </summary>
		[ReadFromConfigurationFileOnly]
		public FileGalleryAttachmentSettings AttachmentSettings
		{
			get { return _fileSettings; }
			set { _fileSettings = value; }
		}

		#region RSS Settings
		public int RssCacheWindowInSeconds
		{
			get { return _RssCacheWindowInSeconds; }
			set { _RssCacheWindowInSeconds = value; }
		}
		public int RssDefaultThreadsPerFeed
		{
			get { return _RssDefaultThreadsPerFeed; }
			set { _RssDefaultThreadsPerFeed = value; }
		}
		#endregion

		#region Aggregate Stuff
		public int AggregatePostCount
		{
			get { return this.aggregatePostCount; }
			set { this.aggregatePostCount = value; }
		}
		public int PopularPostLevelPosts
		{
			get { return _PopularPostLevelPosts; }
			set { _PopularPostLevelPosts = value; }
		}

		public int PopularPostLevelViews
		{
			get { return _PopularPostLevelViews; }
			set { _PopularPostLevelViews = value; }
		}

		public int PopularPostLevelDays
		{
			get { return _PopularPostLevelDays; }
			set { _PopularPostLevelDays = value; }
		}
		#endregion

		#region prevent duplicate posts

		/// <summary>
		/// Prevents exact duplicate posts from being created within the DuplicatePostIntervalInMinutes window
		/// </summary>
		public bool EnableDuplicatePosts
		{
			get { return _EnableDuplicatePosts; }
			set { _EnableDuplicatePosts = value; }
		}

		/// <summary>
		/// Prevents exact duplicate posts from being created within this interval (in minutes)
		/// </summary>
		public int DuplicatePostIntervalInMinutes
		{
			get { return _DuplicatePostIntervalInMinutes; }
			set { _DuplicatePostIntervalInMinutes = value; }
		} 
		#endregion

		#endregion

		#region constructors

		public FileGalleryConfiguration()
		{}

		#endregion

		#region GetConfig

		/// <summary>
		/// Returns the configuration
		/// </summary>
		/// <returns></returns>
		public static FileGalleryConfiguration GetConfig()
		{
			return GetConfig(true);
		}

		/// <summary>
		/// Returns the configuration
		/// </summary>
		/// <returns></returns>
		public static FileGalleryConfiguration Instance()
		{
			// Same result as GetConfig(): the cached configuration.
			return GetConfig(true);
		}

		public static FileGalleryConfiguration GetConfig(bool useCache)
		{
			// Because of the as cast, this returns null rather than throwing if the base lookup
			// yields an object of another type. thisType is a static initializer, so it is set
			// before this first runs.
			return  ApplicationConfiguration.Instance(thisType, useCache) as FileGalleryConfiguration;
		} 

		#endregion

		protected override string ConfigSection
		{
			// The XML path of the section this configuration is read from.
			get { return "CommunityServer/FileGalleries"; }
		}

		protected override void Initialize(XmlNode node)
		{
			base.Initialize (node);

			// With a null node the explicit reads are skipped, so aggregatePostCount stays at 25.
			if(node != null)
			{
				
				// Load the core AttachmentSettings node
				XmlNode attachmentSettings = node.SelectSingleNode("AttachmentSettings");

				// The as cast leaves AttachmentSettings null if the serializer returns anything
				// other than FileGalleryAttachmentSettings.
				AttachmentSettings = Serializer.ConvertToObject(attachmentSettings, typeof(FileGalleryAttachmentSettings)) as FileGalleryAttachmentSettings;

				XmlAttributeCollection attributes = node.Attributes;

				if(attributes["aggregatePostCount"] != null)
				{
					// int.Parse throws FormatException on a non-numeric value such as "abc". A
					// malformed attribute therefore fails initialization instead of falling back
					// to 25.
					this.aggregatePostCount = int.Parse(attributes["aggregatePostCount"].Value);
				}
				
			}
		}


		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.FileGallery; }
		}

		/// <summary>
		/// The key that GetConfig(bool) passes to the base class to find this configuration type.
		/// </summary>
		private static readonly Type thisType = typeof(FileGalleryConfiguration);
	}
}
