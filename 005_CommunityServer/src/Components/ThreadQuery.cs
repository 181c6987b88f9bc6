using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Selects, sorts and pages the threads (or posts) of a section; each application derives its
	/// own query with its sort and type fields.
	/// </summary>
	public class ThreadQuery
	{
		public int SectionID = -1;
		public int GroupID = -1;
		public int CategoryID = -1;
		public int UserID = -1;
		public int ParentID = -1;
		public int PageIndex = 0;
		public int PageSize = 20;
		public SortOrder SortOrder = SortOrder.Descending;

		public bool IncludeCategories = false;
		public bool IncludePageIndex = false;
		public bool ReturnFullThread = true;

		/// <summary>
		/// A post's URL name (posts found by name rather than ID).
		/// </summary>
		public string PostName;

		public string[] Tags;
		public bool LogicallyOrTags = false;

		public bool OnlyApproved = true;
		public bool OnlyUnapproved = false;
		public bool OnlySearchable = false;
		public bool OnlyUnindexed = false;
		public bool UncategorizedOnly = false;

		/// <summary>
		/// Text that further narrows the query in the cache key (e.g. a date filter).
		/// </summary>
		public string FilterKey = string.Empty;

		public int PostID = -1;

		/// <summary>
		/// Only posts with these IDs (none: no such filter).
		/// </summary>
		public int[] MultiplePostIDs;

		/// <summary>
		/// Only posts since this date (MinValue: no date filter).
		/// </summary>
		public DateTime DateFilter = DateTime.MinValue;

		public PostStatus PostStatus = PostStatus.Ignore;
		public PostMediaType PostMedia = PostMediaType.Empty;
		public int MinimumSpamScore = -1;
		public int MaximumSpamScore = -1;

		public bool IgnorePermissions = false;
		public bool RequireSectionIsActive = true;
		public bool IsCacheable = true;

		/// <summary>
		/// Only the first page is wanted, so the total count need not be computed.
		/// </summary>
		public bool FirstPageOnly = false;

		/// <summary>
		/// The query selects posts the search index still lacks.
		/// </summary>
		public bool IsSearchReindexPostQuery = false;

		public bool FilterByPostName
		{
			get { return !string.IsNullOrEmpty(PostName); }
		}

		public bool FilterByTags
		{
			get { return Tags != null && Tags.Length > 0; }
		}

		public virtual ApplicationType ApplicationType
		{
			get { return ApplicationType.Unknown; }
		}

		/// <summary>
		/// A cache key naming the site, the application and every condition of the query.
		/// </summary>
		public virtual string Key(int settingsID, ApplicationType applicationType)
		{
			return string.Format("TQ-{0}-{1}-S:{2}-G:{3}-C:{4}-U:{5}-P:{6}-PI:{7}-PS:{8}-SO:{9}-IC:{10}-IPI:{11}-F:{12}-N:{13}-A:{14}{15}{16}{17}-UC:{18}-FK:{19}-T:{20}{21}",
				settingsID, applicationType, SectionID, GroupID, CategoryID, UserID, ParentID, PageIndex, PageSize, SortOrder, IncludeCategories, IncludePageIndex,
				ReturnFullThread, PostName, OnlyApproved, OnlyUnapproved, OnlySearchable, OnlyUnindexed, UncategorizedOnly, FilterKey, LogicallyOrTags,
				FilterByTags ? string.Join("\n", Tags) : string.Empty)
				+ string.Format("-ID:{0}-M:{1}-D:{2}-ST:{3}-ME:{4}-SP:{5},{6}-IP:{7}-A:{8}-FP:{9}-R:{10}",
				PostID, MultiplePostIDs == null ? string.Empty : string.Join(",", Array.ConvertAll(MultiplePostIDs, id => id.ToString())),
				DateFilter.Ticks, PostStatus, PostMedia, MinimumSpamScore, MaximumSpamScore, IgnorePermissions, RequireSectionIsActive, FirstPageOnly, IsSearchReindexPostQuery);
		}
	}
}
