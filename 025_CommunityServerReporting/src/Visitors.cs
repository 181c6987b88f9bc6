/*
 * Tallies page hits per client address in one shared table behind a single instance. AddCount
 * increments under a lock on the table, and SaveQueue takes the counts out as one batch for
 * SaveVisitorsList.
 */
namespace CommunityServer.Reporting
{
    public sealed class Visitors
    {
        static Visitors()
        {
            instance = new Visitors();
            visitorList = new System.Collections.Hashtable();
        }

        private Visitors() {}

        private static readonly Visitors instance;

        public static Visitors Instance {
            get { return instance; }
        }

        private static System.Collections.Hashtable visitorList;

        public void AddCount(string IP) {
            System.Threading.Monitor.Enter(visitorList.SyncRoot);
            try {
                Visitor v = (Visitor)visitorList[IP];
                // The first hit from an address creates its entry; repeat hits from the same
                // string increment it.
                if( v == null ) {
                    v = new Visitor(IP);
                    visitorList.Add(IP, v);
                }
                v.PageHitCount++;
            } finally {
                System.Threading.Monitor.Exit(visitorList.SyncRoot);
            }
        }

        private System.Collections.Hashtable ReQueue() {
            System.Collections.Hashtable reQueue = null;
            System.Threading.Monitor.Enter(visitorList.SyncRoot);
            try {
                // The copy and the clear happen under the same lock AddCount uses, so no hit falls
                // between the snapshot and the reset.
                reQueue = new System.Collections.Hashtable(visitorList);
                visitorList.Clear();
            } finally {
                System.Threading.Monitor.Exit(visitorList.SyncRoot);
            }
            return reQueue;
        }

        public void SaveQueue() {
            System.Collections.Hashtable queue = ReQueue();
            ReportingSqlDataProvider.SaveVisitorsList(queue);
        }

    }
}
