/*
 * Holds the conditions of a user listing and turns them into a cache key and a search query
 * string. GetUserQueryFromQueryString reads such a string back into a fresh query, so a search can
 * travel in a link. Values that are absent or unreadable in the string keep the field defaults
 * declared here.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace CommunityServer.Components
{
	/// <summary>
	/// Selects, sorts and pages users (member lists, role members, user searches).
	/// </summary>
	public class UserQuery
	{
		/// <summary>
		/// Zero-based page number; the query string carries it one-based under PageIndex.
		/// </summary>
		public int PageIndex = 0;
		public int PageSize = 20;
		public SortUsersBy SortBy = SortUsersBy.Username;
		public SortOrder Order = SortOrder.Ascending;
		public Guid RoleID = Guid.Empty;
		public UserAccountStatus Status = UserAccountStatus.Approved;
		public bool IncludeRecordCount = true;
		public bool IncludeHiddenUsers = false;
		/// <summary>
		/// Starts as an empty array while Usernames starts as null; Key writes either one as an
		/// empty list.
		/// </summary>
		public int[] UserIDs = new int[0];
		public string[] Usernames;

		public string SearchText;
		public bool SearchUsername = true;
		public bool SearchEmail = false;

		/// <summary>
		/// DateTime.MinValue means no date condition; HasJoinedDate and HasPostDate test for it.
		/// </summary>
		public DateTime JoinedDate = DateTime.MinValue;
		public QueryDateComparison JoinedDateComparer = QueryDateComparison.GreatherThan;
		public DateTime LastPostDate = DateTime.MinValue;
		public QueryDateComparison LastPostDateComparer = QueryDateComparison.GreatherThan;

		/// <summary>
		/// A sort clause that replaces the one SortBy gives.
		/// </summary>
		public string SortClauseOverride;

		/// <summary>
		/// Further name/value conditions of query controls.
		/// </summary>
		public NameValueCollection ExtendedParameters = new NameValueCollection();

		public bool HasJoinedDate
		{
			get { return JoinedDate > DateTime.MinValue; }
		}

		public bool HasPostDate
		{
			get { return LastPostDate > DateTime.MinValue; }
		}

		/// <summary>
		/// A cache key naming every condition of the query.
		/// </summary>
		public string Key
		{
			get
			{
				// Every field goes into the key in a fixed order with separators, so queries that
				// differ in any condition get different keys; page 2 of size 20 with the default
				// sort begins "UserQuery:2:20:Username:Ascending".
				StringBuilder key = new StringBuilder("UserQuery:");
				key.Append(PageIndex).Append(':').Append(PageSize).Append(':').Append(SortBy).Append(':').Append(Order);
				key.Append(':').Append(RoleID).Append(':').Append(Status).Append(':').Append(IncludeRecordCount).Append(':').Append(IncludeHiddenUsers);
				key.Append(":U").Append(UserIDs == null ? string.Empty : string.Join(",", Array.ConvertAll(UserIDs, id => id.ToString())));
				key.Append(":N").Append(Usernames == null ? string.Empty : string.Join(",", Usernames));
				key.Append(":S").Append(SearchText).Append(':').Append(SearchUsername).Append(':').Append(SearchEmail);
				// Dates are written as ticks, so the key does not depend on culture date
				// formatting.
				key.Append(":J").Append(JoinedDate.Ticks).Append(JoinedDateComparer).Append(":P").Append(LastPostDate.Ticks).Append(LastPostDateComparer);
				key.Append(":O").Append(SortClauseOverride);
				// Extended parameters follow the collection's key order, so the same conditions
				// added in another order give another key.
				foreach (string name in ExtendedParameters.AllKeys)
					key.Append(':').Append(name).Append('=').Append(ExtendedParameters[name]);
				return key.ToString();
			}
		}

		/// <summary>
		/// The query string of a user search (the keys GetUserQueryFromQueryString reads):
		/// q search text, st all|username|email, as account status, r role, jd/jc joined date and
		/// comparison, pd/pc last post date and comparison, sb sort by, so sort order.
		/// </summary>
		public static string UserSearchQueryString(UserQuery query)
		{
			StringBuilder qs = new StringBuilder();
			qs.Append("q=").Append(Globals.UrlEncode(query.SearchText ?? string.Empty));
			// Email only gives email, both give all, and every other case, including neither,
			// gives username.
			qs.Append("&st=").Append(query.SearchEmail && query.SearchUsername ? "all" : (query.SearchEmail ? "email" : "username"));
			qs.Append("&as=").Append((int)query.Status);
			if (query.RoleID != Guid.Empty)
				qs.Append("&r=").Append(query.RoleID);
			// Role and dates are written only when set, and each comparison is written only
			// together with its date.
			if (query.JoinedDate != DateTime.MinValue)
				qs.Append("&jd=").Append(query.JoinedDate.Ticks).Append("&jc=").Append((int)query.JoinedDateComparer);
			if (query.LastPostDate != DateTime.MinValue)
				qs.Append("&pd=").Append(query.LastPostDate.Ticks).Append("&pc=").Append((int)query.LastPostDateComparer);
			qs.Append("&sb=").Append((int)query.SortBy);
			qs.Append("&so=").Append((int)query.Order);
			return qs.ToString();
		}

		/// <summary>
		/// The user search a query string (made by UserSearchQueryString) describes; missing or
		/// unreadable values keep the defaults.
		/// </summary>
		public static UserQuery GetUserQueryFromQueryString(NameValueCollection queryString)
		{
			UserQuery query = new UserQuery();
			if (queryString == null)
				return query;

			// An empty q leaves SearchText null rather than empty.
			if (!string.IsNullOrEmpty(queryString["q"]))
				query.SearchText = queryString["q"];
			// Any st other than all or email keeps the defaults, which search the username only.
			switch (queryString["st"])
			{
				case "all":
					query.SearchUsername = true;
					query.SearchEmail = true;
					break;
				case "email":
					query.SearchUsername = false;
					query.SearchEmail = true;
					break;
			}

			int number;
			long ticks;
			// Numbers outside the enum's defined values are ignored, so no undefined status, sort
			// field or order reaches the query.
			if (int.TryParse(queryString["as"], out number) && Enum.IsDefined(typeof(UserAccountStatus), number))
				query.Status = (UserAccountStatus)number;
			if (!string.IsNullOrEmpty(queryString["r"]))
			{
				// An unreadable role ID is swallowed and RoleID stays empty.
				try { query.RoleID = new Guid(queryString["r"]); }
				catch (FormatException) { }
			}
			// Ticks must be positive and within DateTime's range, or the DateTime constructor
			// would throw; a comparison is read only when its date was accepted.
			if (long.TryParse(queryString["jd"], out ticks) && ticks > 0 && ticks <= DateTime.MaxValue.Ticks)
			{
				query.JoinedDate = new DateTime(ticks);
				if (int.TryParse(queryString["jc"], out number) && Enum.IsDefined(typeof(QueryDateComparison), number))
					query.JoinedDateComparer = (QueryDateComparison)number;
			}
			if (long.TryParse(queryString["pd"], out ticks) && ticks > 0 && ticks <= DateTime.MaxValue.Ticks)
			{
				query.LastPostDate = new DateTime(ticks);
				if (int.TryParse(queryString["pc"], out number) && Enum.IsDefined(typeof(QueryDateComparison), number))
					query.LastPostDateComparer = (QueryDateComparison)number;
			}
			if (int.TryParse(queryString["sb"], out number) && Enum.IsDefined(typeof(SortUsersBy), number))
				query.SortBy = (SortUsersBy)number;
			if (int.TryParse(queryString["so"], out number) && Enum.IsDefined(typeof(SortOrder), number))
				query.Order = (SortOrder)number;
			// PageIndex in the query string is one-based: 3 gives PageIndex 2, while 0 or a
			// negative value leaves the first page.
			if (int.TryParse(queryString["PageIndex"], out number) && number > 0)
				query.PageIndex = number - 1;
			return query;
		}
	}
}
