using System;
using System.Collections.Generic;
using System.Reflection;

namespace CommunityServer.Components
{
	/// <summary>
	/// The site's figures (members, threads, posts, the most active and newest ...) as the data
	/// provider computes them; SiteStatisticsJob has them recalculated, LoadSiteStatistics reads
	/// (and caches) them.
	/// </summary>
	public class SiteStatistics
	{
		private static readonly Version version = typeof(SiteStatistics).Assembly.GetName().Version;

		public SiteStatistics()
		{
			ActiveUsers = new List<User>();
			ActiveModerators = new List<User>();
			NewestUser = string.Empty;
			MostActiveUser = string.Empty;
			MostActivePostSubject = string.Empty;
			MostReadPostSubject = string.Empty;
			MostViewsPostSubject = string.Empty;
		}

		/// <summary>
		/// The version of the platform's components.
		/// </summary>
		public static Version CommunityServerVersion
		{
			get { return version; }
		}

		/// <summary>
		/// Stand-in for the maker's update service: the latest release named by the appSetting
		/// "LatestVersion", else the running version (so no update is reported).
		/// </summary>
		public static Version MostRecentVersion
		{
			get
			{
				string latest = System.Configuration.ConfigurationManager.AppSettings["LatestVersion"];
				Version v;
				return latest != null && Version.TryParse(latest, out v) ? v : version;
			}
		}

		public static bool NewVersionAvailable(Version mostRecent)
		{
			return mostRecent != null && mostRecent > version;
		}

		/// <summary>
		/// Name and version, as written into generated feeds.
		/// </summary>
		public static string CommunityServerVersionVersionInfo
		{
			get { return typeof(SiteStatistics).Assembly.GetName().Name + " " + version; }
		}

		public int SettingsID { get; set; }

		public int TotalUsers { get; set; }

		public int TotalAnonymousUsers { get; set; }

		public int TotalThreads { get; set; }

		public int TotalPosts { get; set; }

		public int TotalModerators { get; set; }

		public int TotalModeratedPosts { get; set; }

		public int NewThreadsInPast24Hours { get; set; }

		public int NewPostsInPast24Hours { get; set; }

		public int NewUsersInPast24Hours { get; set; }

		public int MostViewsPostID { get; set; }

		public string MostViewsPostSubject { get; set; }

		public int MostActivePostID { get; set; }

		public string MostActivePostSubject { get; set; }

		public int MostReadPostID { get; set; }

		public string MostReadPostSubject { get; set; }

		public int MostActiveUserID { get; set; }

		public string MostActiveUser { get; set; }

		public int NewestUserID { get; set; }

		public string NewestUser { get; set; }

		/// <summary>
		/// The users who posted most lately.
		/// </summary>
		public List<User> ActiveUsers { get; set; }

		/// <summary>
		/// The moderators who moderated most lately.
		/// </summary>
		public List<User> ActiveModerators { get; set; }

		public DateTime DateCreated { get; set; }

		/// <summary>
		/// The statistics of a site, kept in the cache for cacheMinutes when cacheable.
		/// </summary>
		public static SiteStatistics LoadSiteStatistics(int settingsID, bool cacheable, int cacheMinutes)
		{
			string key = "SiteStatistics-" + settingsID;
			SiteStatistics statistics = cacheable ? CSCache.Get(key) as SiteStatistics : null;
			if (statistics == null)
			{
				statistics = CommonDataProvider.Instance().LoadSiteStatistics(settingsID);
				if (cacheable && statistics != null)
					CSCache.Insert(key, statistics, CSCache.MinuteFactor * cacheMinutes);
			}
			return statistics;
		}

		/// <summary>
		/// Has the data provider recompute the statistics of every site; hoursInPreviousMonths
		/// bounds the period the activity figures look back on.
		/// </summary>
		public static void CalculateSiteStatistics(int hoursInPreviousMonths)
		{
			CommonDataProvider.Instance().CalculateSiteStatistics(hoursInPreviousMonths);
		}
	}
}
