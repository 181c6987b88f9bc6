/*
 * Query override control that copies its page index and page size onto a favorable-content query,
 * each only when it has been set. A query of any other type is left untouched. QueryType defaults
 * to the accessing user's favorites when view state holds nothing.
 */
using System.Web;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class FavorableContentQuery : QueryOverrideBase
    {
        public FavorableContentQueryType QueryType
        {
            get { return (ViewState["QueryType"] as FavorableContentQueryType?) ?? FavorableContentQueryType.AccessingUserFavorites; }
            set { ViewState["QueryType"] = value; }
        }

        public override void ApplyQueryOverrides(object query)
        {
            CommunityServer.Components.FavorableContentQuery fcQuery = query as CommunityServer.Components.FavorableContentQuery;

            if (fcQuery != null)
            {
                if (HasPageIndex)
                    fcQuery.PageIndex = PageIndex;

                if (HasPageSize)
                    fcQuery.PageSize = PageSize;
            }
        }
    }
}
