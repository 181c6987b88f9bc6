/*
 * Copies paging and query-type settings declared on this control onto a query object at run time.
 */
using System.Web.UI;
using System.Web;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    public class ForumPostAnswerVerifiedByQuery : QueryOverrideBase
    {
        public ForumPostAnswerVerifiedByQueryType QueryType
        {
            get
            {
                return (ForumPostAnswerVerifiedByQueryType)(ViewState["QueryType"] ?? ForumPostAnswerVerifiedByQueryType.AnswerVerifiedBy);
            }
            set
            {
                ViewState["QueryType"] = value;
            }
        }

        /// <summary>
        /// Acts only when baseQuery is a ForumPostAnswerVerifiedByQuery. Page index and size are
        /// copied only when they were set, while QueryType is always copied, defaulting to
        /// AnswerVerifiedBy.
        /// </summary>
        public override void ApplyQueryOverrides(object baseQuery)
        {
            ForumPostAnswerVerifiedByQuery query = baseQuery as ForumPostAnswerVerifiedByQuery;
            if (query != null)
            {
                if (HasPageIndex)
                {
                    query.PageIndex = PageIndex;
                }
                if (HasPageSize)
                {
                    query.PageSize = PageSize;
                }

                query.QueryType = QueryType;
            }
        }
    }
}
