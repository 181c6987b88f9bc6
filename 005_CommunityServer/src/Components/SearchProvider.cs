/*
 * Defines the search provider contract, with one instance loaded in the static constructor. It
 * also converts a SearchQuery to and from a query string. SearchQueryString writes the keys q, u,
 * a, g, s, w, o, sd, ed, tag and orTags, and GetSearchQueryFromQueryString reads the same keys
 * back. SearchForm holds form fields, plus a per-request list of offered filters kept in
 * HttpContext.Items.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web;
using System.Text;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base SearchProvider that defines the api for search providers
	/// </summary>
	public abstract class SearchProvider
	{
		/// <summary>
		/// Assigned once, in the static constructor; it stays null if loading failed.
		/// </summary>
		private static readonly SearchProvider _instance;
		
		/// <summary>
		/// Perform a search using the configured search provider
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public abstract SearchResultSet Search(SearchQuery query);

		static SearchProvider()
		{
			// If the loaded object is null or not a SearchProvider, the as cast leaves _instance
			// null, and Instance() then throws UnKnownProvider.
			_instance = SingletonProviderHelper.LoadInstance("SearchProvider", null) as SearchProvider;
		}

		public static SearchProvider Instance()
		{
			if( _instance == null )
			{
				throw new CSException(CSExceptionType.UnKnownProvider, "The provider for SearchProvider could not be loaded");
			}
			return _instance;
		}

		/// <summary>
		/// Each part adds "&amp;" only when text is already present, so the string never starts
		/// with "&amp;".
		/// </summary>
		public virtual string SearchQueryString(SearchQuery query)
		{
			StringBuilder result = new StringBuilder();
			if(!Globals.IsNullorEmpty(query.QueryText))
			{
				result.Append("q=");
				result.Append(Globals.UrlEncode(query.QueryText));
			}

			// User names and user IDs both go into one comma-joined u value, names first. The
			// first flag places the commas. For example, a name that resolves to ID 7 plus
			// UsersToSearch [3] gives "u=7,3". If no name resolves and there are no IDs, an empty
			// "u=" is still written.
			if((query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0) || (query.UsersToSearch != null && query.UsersToSearch.Length > 0))
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("u=");
				bool first = true;

				if(query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
				{
					for(int i = 0; i < query.UserNamesToSearch.Length; i++)
					{
						try
						{
							// Spaces are trimmed on both ends of each name. A lookup that throws,
							// or a user whose UserID is -1 or less, is skipped.
							string username = query.UserNamesToSearch[i].TrimStart(' ');
							User user = Users.FindUserByUsername(username.TrimEnd(' '));
							if(user.UserID > -1)
							{
								if(first) { first = false; }
								else { result.Append(","); }
								result.Append(user.UserID.ToString());
							}
						}
						catch{}
					}
				}

				if(query.UsersToSearch != null && query.UsersToSearch.Length > 0)
				{
					for(int i = 0; i < query.UsersToSearch.Length; i++)
					{
						if(first) { first = false; }
						else { result.Append(","); }
						result.Append(query.UsersToSearch[i].ToString());
					}
				}
			}

			if(query.ApplicationTypes != null && query.ApplicationTypes.Length > 0)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("a=");
				for(int i = 0; i < query.ApplicationTypes.Length; i++)
				{
					if(i>0) { result.Append(","); }
					// Application types are written as their integer values.
					result.Append(((int)query.ApplicationTypes[i]).ToString());
				}
			}

			if(query.GroupsToSearch != null && query.GroupsToSearch.Length > 0)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("g=");
				for(int i = 0; i < query.GroupsToSearch.Length; i++)
				{
					if(i>0) { result.Append(","); }
					result.Append(query.GroupsToSearch[i].ToString());
				}
			}

			if(query.SectionsToSearch != null && query.SectionsToSearch.Length > 0)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("s=");
				for(int i = 0; i < query.SectionsToSearch.Length; i++)
				{
					if(i>0) { result.Append(","); }
					result.Append(query.SectionsToSearch[i].ToString());
				}
			}

			if(query.WikisToSearch != null && query.WikisToSearch.Length > 0)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("w=");
				for(int i = 0; i < query.WikisToSearch.Length; i++)
				{
					if(i>0) { result.Append(","); }
					result.Append(query.WikisToSearch[i].ToString());
				}
			}

			// Relevance is left out because the parser falls back to it when o is absent.
			if(query.SortBy != SearchSort.Relevance)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("o=");
				result.Append(Globals.UrlEncode(query.SortBy.ToString()));
			}

			if(query.StartDate != DateTime.MinValue)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("sd=");
				// ToShortDateString depends on the current culture, and the parser reads the value
				// back with DateTime.Parse.
				result.Append(Globals.UrlEncode(query.StartDate.ToShortDateString()));
			}

			if(query.EndDate != DateTime.MinValue)
			{
				if(result.Length > 0) { result.Append("&"); }
				result.Append("ed=");
				result.Append(Globals.UrlEncode(query.EndDate.ToShortDateString()));
			}

            // Each tag is URL-encoded on its own, and orTags always follows tag with the value 1
            // or 0.
            if (query.HasTags)
            {
                if (result.Length > 0) { result.Append("&"); }
                result.Append("tag=");
                for (int i = 0; i < query.Tags.Length; i++)
                {
                    if (i > 0) { result.Append(","); }
                    result.Append(Globals.UrlEncode(query.Tags[i]));
                }
                result.Append("&orTags=");
                result.Append(query.LogicallyOrTags ? "1" : "0");
            }

			return result.ToString();
		}

		/// <summary>
		/// A missing key is read as an empty string.
		/// </summary>
		public virtual SearchQuery GetSearchQueryFromQueryString(NameValueCollection queryString)
		{
			SearchQuery result = new SearchQuery();
			
			string objectValue = (queryString["q"]==null?string.Empty:queryString["q"]);
			string usersValue = (queryString["u"]==null?string.Empty:queryString["u"]);
			string applicationsValue = (queryString["a"]==null?string.Empty:queryString["a"]);
			string groupsValue = (queryString["g"]==null?string.Empty:queryString["g"]);
			string sectionsValue = (queryString["s"]==null?string.Empty:queryString["s"]);
			string wikisValue = (queryString["w"]==null?string.Empty:queryString["w"]); 
			string tagsValue = (queryString["tag"]==null?string.Empty:queryString["tag"]);
			string orTagsValue = (queryString["orTags"]==null?string.Empty:queryString["orTags"]);
			DateTime startDate = DateTime.MinValue;
			DateTime endDate = DateTime.MinValue;
			SearchSort sortOrder = SearchSort.Relevance;

			// A date must pass Globals.IsDate and DateTime.Parse; otherwise it stays
			// DateTime.MinValue and the filter is not applied.
			if(Globals.IsDate(queryString["sd"]))
			{
				try { startDate = DateTime.Parse(queryString["sd"]); }
				catch{}
			}
			if(Globals.IsDate(queryString["ed"]))
			{
				try { endDate = DateTime.Parse(queryString["ed"]); }
				catch{}
			}

			if(!Globals.IsNullorEmpty(queryString["o"]))
			{
				// The sort name is parsed without regard to case; an unknown name keeps Relevance.
				try { sortOrder = (SearchSort)Enum.Parse(typeof(SearchSort), queryString["o"], true); }
				catch {}
			}
			
			result.QueryText = objectValue;
			
			if(!Globals.IsNullorEmpty(usersValue))
			{
				// Unlike the a, g, s and w lists, an item that is not an integer is not skipped
				// here: int.Parse throws, and the exception leaves the method.
				string[] items = usersValue.Split(',');
				int[] users = new int[items.Length];
				for(int i = 0; i<items.Length; i++)
				{
					users[i] = int.Parse(items[i]);
				}
				result.UsersToSearch = users;
			}
			
			ArrayList applications = new ArrayList();
			if(!Globals.IsNullorEmpty(applicationsValue))
			{
				foreach(string item in applicationsValue.Split(','))
				{
					// Items that don't parse are skipped. The cast does not check that the number
					// is a defined ApplicationType.
					try { applications.Add((ApplicationType)int.Parse(item)); } 
					catch { }
				}
			}
			if(applications.Count > 0) { result.ApplicationTypes = (ApplicationType[])applications.ToArray(typeof(ApplicationType)); }
			
            ArrayList tags = new ArrayList();
            if (!Globals.IsNullorEmpty(tagsValue))
            {
                foreach (string item in tagsValue.Split(','))
                {
                    tags.Add(item);
                }
                // orTags is read only when tags are present. "1" means OR, any other non-empty
                // value means AND, and an absent value keeps the default.
                if (orTagsValue != string.Empty) { result.LogicallyOrTags = orTagsValue == "1"; }
            }
            if (tags.Count > 0) { result.Tags = (string[])tags.ToArray(typeof(string)); }
        
			ArrayList groups = new ArrayList();
			if(!Globals.IsNullorEmpty(groupsValue))
			{
				foreach(string item in groupsValue.Split(','))
				{
					try { groups.Add(int.Parse(item)); } 
					catch { }
				}
			}
			if(groups.Count > 0) { result.GroupsToSearch = (int[])groups.ToArray(typeof(int)); }
			
			ArrayList sections = new ArrayList();
			if(!Globals.IsNullorEmpty(sectionsValue))
			{
				foreach(string item in sectionsValue.Split(','))
				{
					try { sections.Add(int.Parse(item)); } 
					catch { }
				}
			}
			if(sections.Count > 0) { result.SectionsToSearch = (int[])sections.ToArray(typeof(int)); }

			ArrayList wikis = new ArrayList();
			if(!Globals.IsNullorEmpty(wikisValue))
			{
				foreach(string item in wikisValue.Split(','))
				{
					try { wikis.Add(int.Parse(item)); } 
					catch { }
				}
			}
			if(wikis.Count > 0) { result.WikisToSearch = (int[])wikis.ToArray(typeof(int)); }

			
			// An end date is used only together with a start date, and it defaults to the start
			// date. So sd alone searches one day, and ed without sd is ignored.
			if(startDate != DateTime.MinValue)
			{
				result.StartDate = startDate;
				if(endDate != DateTime.MinValue) { result.EndDate = endDate; }
				else { result.EndDate = startDate; }
			}
			
			result.SortBy = sortOrder;

			return result;
		}
	}

	public class SearchForm
	{
		public string QueryText;

		public string[] Users;
		public string[] Sections;
		public string[] Groups;
		public string[] Wikis;
		public string[] Applications;
		public string[] Categories;

		public DateTime StartDate;
		public DateTime EndDate;
		
		public SearchSort Sort = SearchSort.Relevance;

		private const string FiltersKey = "CommunityServer.Components.SearchForm.Filters";

		/// <summary>
		/// The search filters offered on the current page (label, query string part), added by
		/// the page context for the page's tags and user.
		/// </summary>
		public static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> GetSearchFilters(System.Web.HttpContext context)
		{
			// The list is created on first use and stored in the request's Items, so every call
			// within the same request adds to and reads the same list.
			var filters = context.Items[FiltersKey] as System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>;
			if (filters == null)
			{
				filters = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
				context.Items[FiltersKey] = filters;
			}
			return filters;
		}

		/// <summary>
		/// Offers a search restricted to the tags.
		/// </summary>
		public static void AddTagsToSearch(string[] tags, string label, System.Web.HttpContext context)
		{
			// The tags are joined with commas and URL-encoded as a single value. For example, tags
			// a and b become "tag=" followed by the encoded "a,b".
			if (tags != null && tags.Length > 0 && context != null)
				GetSearchFilters(context).Add(new System.Collections.Generic.KeyValuePair<string, string>(label, "tag=" + Globals.UrlEncode(string.Join(",", tags))));
		}

		/// <summary>
		/// Offers a search restricted to the user's content.
		/// </summary>
		public static void AddUsersToSearch(int userID, string label, System.Web.HttpContext context)
		{
			// Produces a part in the same u= form that GetSearchQueryFromQueryString reads back as
			// a user ID.
			if (context != null)
				GetSearchFilters(context).Add(new System.Collections.Generic.KeyValuePair<string, string>(label, "u=" + userID));
		}
	}
}
