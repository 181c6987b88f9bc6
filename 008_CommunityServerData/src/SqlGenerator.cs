/*
 * Builds T-SQL text for member searches over the cs_vw_Users_FullUser view, producing either a
 * sorted list of user ids or a count that assigns @recordCount through a wrapping select. A role
 * filter is settled in memory first by intersecting the role's members with any requested
 * usernames. The search text is referenced as an @SearchText parameter that the caller must
 * supply, while usernames, dates and ids are written into the text as literals. The passed
 * UserQuery is changed along the way: Usernames, SearchText and SortClauseOverride may all be
 * rewritten.
 */
using System;
using System.Collections;
using CommunityServer.Components;
using System.Text;

namespace CommunityServer.Data
{
	public class SqlGenerator
	{

		/// <summary>
		/// The private constructor stops instances from being made; every member is static.
		/// </summary>
		private SqlGenerator()
		{
		}

		public static string BuildMemberQuery(UserQuery query, string databaseOwner)
		{
			return BuildMemberQuery(query, databaseOwner, false);
		}

		public static string BuildMemberQuery(UserQuery query, string databaseOwner, bool shouldBuildCountQuery)
		{
			bool noResults = false;

			// If the role has no members, noResults adds a clause that matches nothing. With no
			// requested usernames the role's members become the list; otherwise only usernames
			// also in the role are kept, compared case-sensitively. For example, members {a, b}
			// and requested {b, c} leave {b}. A role that cannot be found adds no filter.
			if (query.RoleID != System.Guid.Empty)
			{
				Role role = Roles.GetRole(query.RoleID);
				if (role != null)
				{
					string[] users = System.Web.Security.Roles.GetUsersInRole(role.Name);
					if (users.Length == 0)
					{
						noResults = true;
					}
					else if (query.Usernames == null || query.Usernames.Length == 0)
					{
						query.Usernames = users;
					}
					else
					{
						ArrayList usernames = new ArrayList();
						foreach (string username in query.Usernames)
						{
							foreach (string user in users)
							{
								if (username.Equals(user))
								{
									usernames.Add(username);
									break;
								}
							}
						}
						query.Usernames = (string[])usernames.ToArray(typeof(string));
					}
				}
			}

			query.SearchText = CleanSearchString(query.SearchText);


            query.SortClauseOverride = CleanSearchString(query.SortClauseOverride);

			StringBuilder results = new StringBuilder();

            results.Append("SET Transaction Isolation Level Read UNCOMMITTED ");
			
            if (!shouldBuildCountQuery)
            {
                results.Append(" SELECT P.UserID From ");
            }
            else
            {
                //the innermost query will be used for the perf count query
                results.Append(" SELECT @recordCount = count(*) from ( SELECT 1 From ");
            }
			
            results.Append(databaseOwner);
            results.Append(".cs_vw_Users_FullUser P ");

            //only returns values from the same settings ID - no MT support
			results.Append(" where SettingsID = ");
			results.Append(ProviderHelper.Instance().GetSettingsID().ToString());
			results.Append(" ");
			// A Status of 9999 adds no account-status condition.
			if ((int)query.Status != 9999)
			{
				results.Append(" and UserAccountStatus = ");
				results.Append(SQLHelper.GetSafeSqlInt((int)query.Status).ToString());
				results.Append(" ");
			}

			
			if (!query.IncludeHiddenUsers)
			{
				results.Append(" and EnableDisplayInMemberList = 1 ");
			}

			// An empty or null search becomes "%", so the LIKE condition matches every name.
			if (Globals.IsNullorEmpty(query.SearchText))
			{
				query.SearchText = "%";
			}

			// When neither flag is set, only usernames are searched, the same as the username-only
			// case.
			if ( query.SearchUsername && query.SearchEmail)
			{
				results.Append(" and ( UserName LIKE @SearchText OR Email LIKE @SearchText ) ");
			}
			else if (query.SearchUsername)
			{
				results.Append(" and UserName LIKE @SearchText ");
			}
			else if (query.SearchEmail)
			{
				results.Append(" and Email LIKE @SearchText ");
			}
			else
			{
				results.Append(" and UserName LIKE @SearchText ");
			}

			if (query.Usernames != null && query.Usernames.Length > 0)
			{
				results.Append(" and UserName in (");
				bool first = true;
				foreach (string u in query.Usernames)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						results.Append(",");
					}

					// Each name is written as an N'...' literal with its quotes doubled by
					// SQLEncode.
					results.Append("N'");
					results.Append(SQLEncode(u));
					results.Append("'");
				}

				results.Append(") ");
			}
			
			if (noResults)
			{
				results.Append(" and 0=1");
			}

			if (query.HasJoinedDate)
			{
				// Equal is written as a range from the date to one day later; BETWEEN includes
				// both ends.
				if (query.JoinedDateComparer != QueryDateComparison.Equal)
				{
					results.AppendFormat(" and CreateDate {0} '{1}' ", DateComparerString(query.JoinedDateComparer), SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.JoinedDate)));
				}
				else
				{
					results.AppendFormat(" and CreateDate between '{0}' and '{1}' ", 
						SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.JoinedDate)), 
						SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.JoinedDate.AddDays(1))));
				}
			}

			if (query.HasPostDate)
			{
				if (query.LastPostDateComparer != QueryDateComparison.Equal)
				{
					results.AppendFormat(" and LastActivity {0} '{1}' ", DateComparerString(query.LastPostDateComparer), SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.LastPostDate)));
				}
				else
				{
					results.AppendFormat(" and LastActivity between '{0}' and '{1}' ", 
						SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.LastPostDate)), 
						SQLHelper.GetSafeSqlDateTimeFormat(SQLHelper.GetSafeSqlDateTime(query.LastPostDate.AddDays(1))));
				}
			}

			// UserIDs must not be null; the ids are ints, so they are joined into the list as they
			// stand.
			if (query.UserIDs.Length > 0)
			{
				string[] userIds = new string[query.UserIDs.Length];
				for (int i = 0; i < query.UserIDs.Length; i++)
					userIds[i] = query.UserIDs[i].ToString();

				results.Append(" and UserID IN ( " ).Append(string.Join(",", userIds)).Append(" ) ");
			}

            //a count query closes its inner query, otherwise the user ids are sorted
            if (!shouldBuildCountQuery)
            {
                results.Append(" ORDER BY ");
                // A non-empty override replaces the whole sort, and DESC is only added when the
                // SortBy switch is used.
                if (!Globals.IsNullorEmpty(query.SortClauseOverride))
                    results.AppendFormat(" {0} ", query.SortClauseOverride);
                else
                {
                    switch (query.SortBy)
                    {
                        case SortUsersBy.DateJoined:
                            results.Append(" CreateDate ");
                            break;
                        case SortUsersBy.Email:
                            results.Append(" Email ");
                            break;
                        case SortUsersBy.LastPost:
                            results.Append(" LastActivity ");
                            break;
                        case SortUsersBy.PostCount:
                            results.Append(" TotalPosts ");
                            break;
                        case SortUsersBy.Username:
                            results.Append(" UserName ");
                            break;
                        case SortUsersBy.Karma:
                            results.Append(" Email ");
                            break;
                        default:
                            results.Append(" UserName ");
                            break;
                    }

                    if (query.Order == SortOrder.Descending)
                        results.Append(" DESC ");
                }
            }
            else
            {
                //any innermost sorting query has to be aliased
                results.Append(" ) as countQuery (counter) ");
            }
			return results.ToString();

		}

		/// <summary>
		/// Maps Before to "&lt;" and After to "&gt;"; Equal and any other value give "=".
		/// </summary>
		protected static string DateComparerString(QueryDateComparison dateComparer)
		{
			switch(dateComparer)
			{
				case QueryDateComparison.Before:
					return "<";
				default:
				case QueryDateComparison.Equal:
					return "=";
				case QueryDateComparison.After:
					return ">";
			}
		}

		/// <summary>
		/// Returns null for empty input; otherwise turns '*' into '%', removes HTML, replaces
		/// characters matched by the search regex with spaces, and collapses runs of spaces.
		/// </summary>
		protected static string CleanSearchString(string searchString)
		{
			//return null if string is empty.
			if (Globals.IsNullorEmpty(searchString))
				return null;

			//change wildcard character, '*', to '%'.
			searchString = searchString.Replace("*", "%");

			//remove any formatting html
			searchString = Formatter.RemoveHtml(searchString);

			//replaces any non alphanumeric characters with a space.
			searchString = CSRegex.SqlGeneratorSearchRegex().Replace(searchString, " ");

			//replace multiple spaces with a single space.
			searchString = CSRegex.SearchSpaceRegex().Replace(searchString, " ");

			return searchString;
		}


		/// <summary>
		/// Doubles each single quote so the text stays inside its quoted literal, turning O'Neil
		/// into O''Neil; text must not be null.
		/// </summary>
		protected static string SQLEncode(string text)
		{
			return text.Replace("'", "''");
		}
	}
}
