/*
 * Ratings query settings, defaulting to page 0, item -1, thread ratings and 20 items per page.
 */
using System.Threading;


namespace CommunityServer.Components
{
    #region class RatingQuery
    public class RatingQuery
    {
        public int PageIndex = 0;
        public int ItemID = -1;
        public RatingType RatingType = RatingType.Thread;
        public int PageSize = 20;
    }
    #endregion
}
