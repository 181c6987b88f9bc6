/*
 * Keeps per-URL hit counts in one shared table behind a single instance. AddCount adds hits under
 * a lock on the table, and SaveQueue takes the accumulated counts out as one batch for the
 * reporting data provider.
 */
namespace CommunityServer.Reporting
{
    public sealed class PageViews
    {
        static PageViews() {
            instance = new PageViews();
            pageViewList = new System.Collections.Hashtable();
        }

        private PageViews() {}

        private static readonly PageViews instance;

        public static PageViews Instance {
            get { return instance; }
        }

        private static System.Collections.Hashtable pageViewList;

        public void AddCount(string URL) {
            System.Threading.Monitor.Enter(pageViewList.SyncRoot);
            try {
                PageViewResult pv = (PageViewResult)pageViewList[URL];
                // The first hit for a URL creates its entry; later hits with the same string
                // increment that entry.
                if( pv == null ) {
                    pv = new PageViewResult(URL);
                    pageViewList.Add(URL, pv);
                }
                pv.PageHitCount++;
            } finally {
                System.Threading.Monitor.Exit(pageViewList.SyncRoot);
            }
        }

        private System.Collections.Hashtable ReQueue() {
            System.Collections.Hashtable reQueue = null;
            System.Threading.Monitor.Enter(pageViewList.SyncRoot);
            try {
                // The copy and the clear share one lock, so each hit goes either into this
                // snapshot or into the emptied table.
                reQueue = new System.Collections.Hashtable(pageViewList);
                pageViewList.Clear();
            } finally {
                System.Threading.Monitor.Exit(pageViewList.SyncRoot);
            }
            return reQueue;
        }

        public void SaveQueue() {
            System.Collections.Hashtable queue = ReQueue();
            // The write runs outside the lock. The live table is already empty by then, so a
            // failed save does not put these counts back.
            ReportingSqlDataProvider.SavePageViewsList(queue);
        }
    }
}
