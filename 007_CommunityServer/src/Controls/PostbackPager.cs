/*
 * Pager whose page links post back to itself with a page number; the handler treats it as
 * one-based, sets the zero-based PageIndex, rebinds and raises PageIndexChanged only when the page
 * changes.
 */
namespace CommunityServer.Controls
{
	using System.Web.UI;

	/// <summary>
	/// Pager that changes pages through postbacks.
	/// </summary>
	public class PostbackPager : PreTemplatedPagerBase, IPostBackEventHandler
	{
        protected override string GetPageNavigateUrl(int pageIndex)
        {
            return Page.ClientScript.GetPostBackClientHyperlink(this, pageIndex.ToString());
        }

        #region IPostBackEventHandler Members

		void IPostBackEventHandler.RaisePostBackEvent(string argument)
		{
			// Argument "3" gives PageIndex 2.
			int newIndex = (int.Parse(argument) - 1);
			if(PageIndex != newIndex)
			{
				PageIndex = newIndex;
				DataBind();
				PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
			}
        }
        #endregion

        protected override int GetInitialPageIndex()
        {
            return -1;
        }
    }
}
