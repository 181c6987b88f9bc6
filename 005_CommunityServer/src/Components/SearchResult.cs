using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Container for the search result.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// Holds the search duration, in milliseconds going by the property name.
        /// </summary>
        double searchDuration = 0;
        /// <summary>
        /// TotalRecords is set by the caller and is not derived from Posts, so it may count more
        /// than the current page.
        /// </summary>
        int totalRecords;

        public double SearchDurationInMS
        {
            get
            {
                return searchDuration;
            }
            set{
                this.searchDuration = value;
            }
        }

        public int TotalRecords
        {
            get
            {
                return totalRecords;
            }
            set
            {
                this.totalRecords = value;
            }
        }

        ArrayList posts = new ArrayList();
        public ArrayList Posts
        {
            get
            {
                return posts;
            }
        }

        /// <summary>
        /// Based only on the posts held here, not on TotalRecords.
        /// </summary>
        public bool HasResults
        {
            get
            {
                if (posts.Count > 0)
                    return true;
                else
                    return false;
            }
        }

    }
}
