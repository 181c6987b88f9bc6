/*
 * Control-side override for revision lists. It stores PageID in ViewState and, when asked, copies
 * only the values actually set onto a core PageRevisionQuery.
 */
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Controls;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Provides a mechanism for overriding the default query logic
	/// used by PageRevisionList (and future implementations)
	/// </summary>
	public class PageRevisionQuery : QueryOverrideBase
	{
		[Category("State"), Themeable(false)]
		public int PageID
		{
			get
			{
				object o = ViewState["PageID"];
				// Returns -1 when PageID has never been set.
				return o != null ? (int)o : -1;
			}
			set { ViewState["PageID"] = value; }
		}

        public override void ApplyQueryOverrides(object baseQuery)
        {
            CommunityServer.Wikis.Components.PageRevisionQuery core =
                baseQuery as CommunityServer.Wikis.Components.PageRevisionQuery;

            if (core != null)
            {
                // Checks ViewState directly, so a PageID that was never set does not overwrite the
                // query's value with -1. Page index and size are copied only when set, and queries
                // of any other type are ignored.
                if (ViewState["PageID"] != null) core.PageID = PageID;

                if (HasPageIndex) core.PageIndex = PageIndex;
                if (HasPageSize) core.PageSize = PageSize;
            }
        }
	}
}
