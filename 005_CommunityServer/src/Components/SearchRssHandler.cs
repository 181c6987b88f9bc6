/*
 * Serves search results as an RSS feed through the base syndication pipeline. The search query is
 * parsed from the request's query string when the handler is constructed, and it is fixed to the
 * newest ten results. The cache key pairs that query with the caller's role key. BuildFeed runs
 * the search and turns the posts into feed XML with a readable description of the query.
 * ProcessFeed refuses every request when RSS search is disabled.
 */
using System;
using System.Web;
using System.Text;

using Valbeto.Components;
using Valbeto.Common.Components;

namespace CommunityServer.Components
{
	public class SearchRssHandler : BaseSyndicationHandler
	{
        SearchQuery query;
		/// <summary>
		/// Captured when the handler is created, so it is the context of the request that
		/// constructs it.
		/// </summary>
		CSContext csContext = CSContext.Current;

        public SearchRssHandler()
		{
            query = SearchProvider.Instance().GetSearchQueryFromQueryString(csContext.QueryString);
            query.PageIndex = 0;
            query.PageSize = 10;
            query.SortBy = SearchSort.DateDescending;
		}

        public override IViewableContent ContentForSyndication { get { return null; } }

        /// <summary>
        /// Including the roles cache key keeps users with different roles from sharing one cached
        /// result set; the query part is the provider's own query-string form of the search.
        /// </summary>
        protected override string CacheKey
        {
			get { return string.Format("U:{1}-Q:{0}", SearchProvider.Instance().SearchQueryString(query), csContext.RolesCacheKey); }
		}

		protected override string BaseUrl { get { return Globals.HostPath(this.Context.Request.Url); } }

		protected override CachedFeed BuildFeed()
		{
            // A query with no text, no tags, and no user names or user IDs is rejected rather than
            // searched.
            if (Globals.IsNullorEmpty(query.QueryText) && !query.HasTags && ((query.UserNamesToSearch == null || query.UserNamesToSearch.Length == 0) && (query.UsersToSearch == null || query.UsersToSearch.Length == 0)))
                throw new CSException(CSExceptionType.SearchUnknownError, "No Query Terms");

			SearchResultSet RS = CSSearch.Search(query);

			SearchRssWriter writer = new SearchRssWriter(RS.Posts, null, BaseUrl, GetSearchDescription());
			// The newest post's ID serves as the ETag and its date as Last-Modified; an empty
			// result uses "0" and the current time.
			int feedId = RS.Posts.Count > 0 ? RS.Posts[0].PostID : 0;
			DateTime lastModified = RS.Posts.Count > 0 ? RS.Posts[0].PostDate : DateTime.Now;
			return new CachedFeed(lastModified, feedId.ToString(), writer.GetXml());
		}

		protected virtual string GetSearchDescription()
		{
			StringBuilder description = new StringBuilder();
			description.Append("Search results");

			if(!Globals.IsNullorEmpty(query.QueryText))
			{
				description.Append(" for '");
				description.Append(query.QueryText);
				description.Append("'");
			}

			// Tags are joined with commas when there are more than two and a space when there are
			// two, and the last one is preceded by "or" or "and" per LogicallyOrTags; for tags a,
			// b, c with OR this yields " matching tags 'a', 'b', or 'c'", and for a, b with AND it
			// yields "'a' and 'b'".
			if(query.HasTags)
			{
				if(query.Tags.Length > 1)
					description.Append(" matching tags ");
				else
					description.Append(" matching tag ");

				for(int i = 0; i < query.Tags.Length; i++)
				{
					if(i > 0)
					{
						if(query.Tags.Length > 2)
							description.Append(", ");
                        else
							description.Append(" ");
                        if(i == query.Tags.Length - 1)
                            if (query.LogicallyOrTags == true)
                                description.Append("or ");
                            else
                                description.Append("and ");
					}

					description.Append("'");
					description.Append(query.Tags[i]);
					description.Append("'");
				}
			}

            // User names follow the same joining rule but always with "or", e.g. " by users 'x' or
            // 'y'".
            if (query.UserNamesToSearch != null && query.UserNamesToSearch.Length > 0)
            {
                if (query.UserNamesToSearch.Length > 1)
                    description.Append(" by users ");
                else
                    description.Append(" by user ");

                for (int i = 0; i < query.UserNamesToSearch.Length; i++)
                {
                    if (i > 0)
                    {
                        if (query.UserNamesToSearch.Length > 2)
                            description.Append(", ");
                        else
                            description.Append(" ");
                        if (i == query.UserNamesToSearch.Length - 1)
                            description.Append("or ");
                    }

                    description.Append("'");
                    description.Append(query.UserNamesToSearch[i]);
                    description.Append("'");
                }
            }

            // User IDs use the same joining rule but are written without quotes.
            if (query.UsersToSearch != null && query.UsersToSearch.Length > 0)
            {
                if (query.UsersToSearch.Length > 1)
                    description.Append(" by user IDs ");
                else
                    description.Append(" by user ID ");

                for (int i = 0; i < query.UsersToSearch.Length; i++)
                {
                    if (i > 0)
                    {
                        if (query.UsersToSearch.Length > 2)
                            description.Append(", ");
                        else
                            description.Append(" ");
                        if (i == query.UsersToSearch.Length - 1)
                            description.Append("or ");
                    }

                    description.Append(query.UsersToSearch[i]);
                }
            }

			return description.ToString();
		}

		protected override void ProcessFeed()
		{
			// Checked before the base pipeline, so a disabled search neither reads the cache nor
			// runs a query.
			if(!csContext.SiteSettings.EnableRssSearch)
			{
				WebHelper.Return404(this.Context);
				return;
			}

			base.ProcessFeed();
		}
	}
}
