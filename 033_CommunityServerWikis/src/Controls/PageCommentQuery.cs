/*
 * Lets page markup override fields of a wiki page comment query. Each setting is kept in view
 * state, and ApplyQueryOverrides copies onto the base query only the settings that were explicitly
 * set, so the getters' defaults never overwrite the base query's own values. The wiki and the page
 * can each be given by ID or by key, and the ID wins when both are set.
 */
using CommunityServer.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageCommentQuery : CommunityServer.Controls.QueryOverrideBase
	{

        /// <summary>
        /// Returns -1 when unset, but that default is never copied to a query because
        /// ApplyQueryOverrides checks view state directly.
        /// </summary>
        public int WikiID
        {
            get
            {
                object obj = ViewState["WikiID"];
                if (obj != null)
                    return (int)obj;
                else
                    return -1; // Default -1
            }

            set
            {
                ViewState["WikiID"] = value;
            }
        }

        public string WikiApplicationKey
        {
            get { return (string)ViewState["WikiApplicationKey"] ?? string.Empty; }
            set { ViewState["WikiApplicationKey"] = value; }
        }

        public int PageID
        {
            get
            {
                object obj = ViewState["PageID"];
                if (obj != null)
                    return (int)obj;
                else
                    return -1; // Default -1
            }

            set
            {
                ViewState["PageID"] = value;
            }
        }

        public string PageKey
        {
            get { return (string)ViewState["PageKey"] ?? string.Empty; }
            set { ViewState["PageKey"] = value; }
        }

        public PageCommentSortBy SortBy
        {
            get { return (PageCommentSortBy)(ViewState["SortBy"] ?? PageCommentSortBy.PublishedDate); }
            set { ViewState["SortBy"] = value; }
        }

        public SortOrder SortOrder
        {

			get
			{
				object obj = ViewState["SortOrder"];
				if( obj != null )
					return (SortOrder)obj;
				else
				    return SortOrder.Ascending; //Default ASC
			}
			
			set
			{
				ViewState["SortOrder"] = value;
			}

        }

        public bool ReverseOrder
        {

			get
			{
			
				object obj = ViewState["ReverseOrder"];
				return ( obj != null && (bool)obj );
				
			}
			
			set
			{
				
				ViewState["ReverseOrder"] = value;
				
			}

		}

        /// <summary>
        /// A base query of any other type is left untouched.
        /// </summary>
        public override void ApplyQueryOverrides(object baseQuery)
        {
            CommunityServer.Wikis.Components.PageCommentQuery query = baseQuery as CommunityServer.Wikis.Components.PageCommentQuery;
            if (query != null)
            {
                // The wiki is resolved before the page because a PageKey lookup needs query.WikiID
                // above zero, whether that value comes from this override or from the base query.
                // An unknown application key leaves WikiID as it was.
                if (ViewState["WikiID"] != null)
                    query.WikiID = WikiID;
                else if (ViewState["WikiApplicationKey"] != null)
                {
                    Wiki wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(WikiApplicationKey);
                    if (wiki != null)
                        query.WikiID = wiki.ID;
                }

                // If PageKey is set but the wiki ID is not positive, or no page has that key,
                // PageID keeps its base value.
                if (ViewState["PageID"] != null)
                    query.PageID = PageID;
                else if (ViewState["PageKey"] != null && query.WikiID > 0)
                {
                    Page page = CommunityServer.Wikis.Components.Wikis.GetPage(query.WikiID, PageKey);
                    if (page != null)
                        query.PageID = page.ID;
                }

                if (ViewState["SortOrder"] != null)
                    query.SortOrder = SortOrder;
                if (ViewState["SortBy"] != null)
                    query.SortBy = SortBy;
                // Paging values are copied only when the base control reports them as set.
                if (HasPageIndex)
                    query.PageIndex = PageIndex;
                if (HasPageSize)
                    query.PageSize = PageSize;
                if (ViewState["ReverseOrder"] != null)
                    query.ReverseOrder = ReverseOrder;
            }
        }

    }

}
