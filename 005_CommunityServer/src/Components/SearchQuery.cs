/*
 * Describes one search request: the text, filters by group, section, user, wiki, tag, application
 * and date, paging, sort order and excerpt size. The static builders produce a first page of 20
 * items. Each settable property carries a short CacheKey tag, while the derived flags are marked
 * CacheKey(false).
 */
using System;
namespace CommunityServer.Components 
{
    [Serializable]
	public class SearchQuery
	{
		private int[] _groupsToSearch;
		private int[] _sectionsToSearch;
		private string[] _tags;
		private ApplicationType[] _apptypes;
		private string _text;
		private int _pageSize;
		private int _pageIndex;		
		private int _settingsID;
		private int _hubSectionID;
		private int[] _usersToSearch;
		private int[] _wikisToSearch;
		private string[] _userNames;
		private DateTime _startDate;
		private DateTime _endDate;
		
		/// <summary>
		/// Defaults to 500 unless a caller changes it.
		/// </summary>
		private int _bestMatchSize = 500;

		/// <summary>
		/// Results are ordered by relevance unless SortBy is set.
		/// </summary>
		private SearchSort ss = SearchSort.Relevance;
		private bool _logicallyOrTags;

		/// <summary>
		/// Returns a searchquery for the first page with 20 items per page
		/// </summary>
		public static SearchQuery FirstPageQuery(string textToFind)
		{
			SearchQuery sq = new SearchQuery();
			// Index 0 is the first page.
			sq.PageIndex = 0;
			sq.PageSize = 20;
			sq.QueryText = textToFind;
			return sq;
		}

		/// <summary>
		/// Searches within a given section.
		/// </summary>
		public static SearchQuery SectionSearch(string textToFind, int SectionID)
		{
			// Same as FirstPageQuery, with the section list narrowed to the one id given.
			SearchQuery sq = FirstPageQuery(textToFind);
			sq.SectionsToSearch = new int[] { SectionID };
			return sq;
		}

		[CacheKey("SB")]
		public SearchSort SortBy {get{return ss;} set{ss = value;}}
		
		[CacheKey("GTS")]
		public int[] GroupsToSearch
		{get{return _groupsToSearch;} set {_groupsToSearch = value;}}
		[CacheKey("STS")]
		public int[] SectionsToSearch
		{get {return _sectionsToSearch;} set {_sectionsToSearch = value;}}
		[CacheKey("T")]
		public string[] Tags
		{get {return _tags;} set {_tags = value;}}
		[CacheKey("UNTS")]
		public string[] UserNamesToSearch
		{get {return _userNames;} set {_userNames = value;}}
		[CacheKey("AT")]
		public ApplicationType[] ApplicationTypes
		{get{return _apptypes;} set {_apptypes = value;}}
		[CacheKey("QT")]
		public string QueryText
		{get{return _text;} set{_text = value;}}
		[CacheKey("PS")]
		public int PageSize
		{get{return _pageSize;} set{_pageSize = value;}}
		[CacheKey("PI")]
		public int PageIndex
		{get{return _pageIndex;} set{_pageIndex = value;}}		
		[CacheKey("SI")]
		public int SettingsID
		{get {return _settingsID;} set {_settingsID = value;}}
		[CacheKey("HSI")]
		public int HubSectionID
		{get {return _hubSectionID;} set {_hubSectionID = value;}}
		[CacheKey("UTS")]
		public int[] UsersToSearch
		{get {return _usersToSearch;} set {_usersToSearch = value;}}
		[CacheKey("WTS")]
		public int[] WikisToSearch
		{get {return _wikisToSearch;} set {_wikisToSearch = value;}}
		[CacheKey("BMS")]
		public int BestMatchSize
		{get {return _bestMatchSize;} set {_bestMatchSize = value;}}
		[CacheKey("SD")]
		public DateTime StartDate
		{get {return _startDate;} set {_startDate = value;}}
		[CacheKey("ED")]
		public DateTime EndDate
		{get {return _endDate;} set {_endDate = value;}}

		[CacheKey(false)]
		public bool HasDate
		{
			// Both dates must be set. Unset dates stay at DateTime.MinValue, so a query with only
			// a StartDate reports false.
			get {return (StartDate != DateTime.MinValue && EndDate != DateTime.MinValue);}
		}
		
		[CacheKey(false)]
		public bool HasTags
		{
			
			// An empty array counts as no tags, the same as null.
			get {return (Tags != null && Tags.Length > 0);}
		}

		/// <summary>
		/// False unless a caller sets it.
		/// </summary>
		[CacheKey("LOT")]
		public bool LogicallyOrTags
		{
			get { return _logicallyOrTags; }
			set { _logicallyOrTags = value; }
		}
	}
}
