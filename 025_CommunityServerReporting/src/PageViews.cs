using System.Collections;
using System.Data.Common;
using System.Web;
using System.Configuration.Provider;
using CommunityServer.Components;
using CommunityServer;

namespace CommunityServer.Reporting
{
    /// <summary>
    /// A visitor to a given URL
    /// </summary>
    public class Visitor
    {
        /// <summary>
        /// Hit count starts at zero and is never incremented here; callers set it directly.
        /// </summary>
        private int _pageHitCount;
        private string _IP;

        public Visitor()
        {
        }

        /// <summary>
        /// Only the address is set; the hit count stays zero until assigned.
        /// </summary>
        public Visitor(string IP)
        {
            this.IPAddy = IP;
        }

        public int PageHitCount
        {
            get { return _pageHitCount; }
            set { _pageHitCount = value; }
        }

        public string IPAddy
        {
            get { return _IP; }
            set { _IP = value; }
        }
    }
    /// <summary>
    /// This data structure is used to display results from the page hit counter objects
    /// </summary>
    public class PageViewResult
    {
        private int _pageHitCount;
        private string _URL;

        public PageViewResult()
        {
        }

        public PageViewResult(string URL)
        {
            this.pageURL = URL;
        }

        public int PageHitCount
        {
            get { return _pageHitCount; }
            set { _pageHitCount = value; }
        }

        public string pageURL
        {
            get { return _URL; }
            set { _URL = value; }
        }
    }

    /// <summary>
    /// This class wraps an ArrayList of records and provides a property which indicates
    /// the total number of records with regards to a pageable result set.
    /// </summary>
    public class SectionActivityResultSet
    {
        /// <summary>
        /// Created with the object, so Records is never null, and it has no setter, so callers fill
        /// this same list rather than replacing it.
        /// </summary>
        private ArrayList records = new ArrayList();
        /// <summary>
        /// Total across all pages of the result set, set by the caller; it can exceed
        /// Records.Count, which holds only the current page.
        /// </summary>
        private int totalRecords;

        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; }
        }

        public ArrayList Records
        {
            get { return records; }
        }

        /// <summary>
        /// False for an empty current page even when TotalRecords is nonzero.
        /// </summary>
        public bool HasResults
        {
            get
            {
                if (records.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
