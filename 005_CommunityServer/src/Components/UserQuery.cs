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
		public int PageIndex = 0;
		public int PageSize = 20;
		public SortUsersBy SortBy = SortUsersBy.Username;
		public SortOrder Order = SortOrder.Ascending;
		public Guid RoleID = Guid.Empty;
		public UserAccountStatus Status = UserAccountStatus.Approved;
		public bool IncludeRecordCount = true;
		public bool IncludeHiddenUsers = false;
		public int[] UserIDs;
		public string[] Usernames;

		public string SearchText;
		public bool SearchUsername = true;
		public bool SearchEmail = false;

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
				StringBuilder key = new StringBuilder("UserQuery:");
				key.Append(PageIndex).Append(':').Append(PageSize).Append(':').Append(SortBy).Append(':').Append(Order);
				key.Append(':').Append(RoleID).Append(':').Append(Status).Append(':').Append(IncludeRecordCount).Append(':').Append(IncludeHiddenUsers);
				key.Append(":U").Append(UserIDs == null ? string.Empty : string.Join(",", Array.ConvertAll(UserIDs, id => id.ToString())));
				key.Append(":N").Append(Usernames == null ? string.Empty : string.Join(",", Usernames));
				key.Append(":S").Append(SearchText).Append(':').Append(SearchUsername).Append(':').Append(SearchEmail);
				key.Append(":J").Append(JoinedDate.Ticks).Append(JoinedDateComparer).Append(":P").Append(LastPostDate.Ticks).Append(LastPostDateComparer);
				key.Append(":O").Append(SortClauseOverride);
				foreach (string name in ExtendedParameters.AllKeys)
					key.Append(':').Append(name).Append('=').Append(ExtendedParameters[name]);
				return key.ToString();
			}
		}
	}
}
