/*
 * Base for non-rendering controls that turn a query object into a typed result list and a total
 * count.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public abstract class QueryImplementationBase : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }

		public abstract List<T> GetQueryResults<T>(object query, out int totalResults) where T : class;
    }
}
