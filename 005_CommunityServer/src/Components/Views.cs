/*
 * Buffers per-post view counts in memory under one lock, keeping aggregator and web hits apart,
 * until SaveQueue swaps the buffer out and hands it to the data provider in one call.
 */
using System.Collections;

namespace CommunityServer.Components
{
    public class Views
    {
        private Views()
        {
        }

        /// <summary>
        /// Keyed by post ID, with a View as each value. All threads share it, so every access locks
        /// its SyncRoot.
        /// </summary>
        private static Hashtable viewList = new Hashtable();

        public static void AddAggCount(int PostID)
        {
            lock (viewList.SyncRoot)
            {
                View view = (View)viewList[PostID];

                if (view == null)
                {
                    view = new View(PostID);
                    viewList.Add(PostID, view);
                }
                view.AggCount++;
            }
        }

        public static void AddWebCount(int PostID)
        {
            AddWebCount(PostID, true);
        }

        /// <summary>
        /// A web view raises both counters unless the caller asks to leave the thread count alone.
        /// </summary>
        public static void AddWebCount(int PostID, bool incrementThreadViewCount)
        {
            lock (viewList.SyncRoot)
            {
                View view = (View)viewList[PostID];

                if (view == null)
                {
                    view = new View(PostID);
                    viewList.Add(PostID, view);
                }
                view.WebCount++;
                if (incrementThreadViewCount)
                    view.WebThreadCount++;
            }
        }

        public static Hashtable ReQueue()
        {
            Hashtable newList = null;

            // Copying and clearing inside the same lock means each hit lands either in the
            // returned snapshot or in the next one, never between them.
            lock (viewList.SyncRoot)
            {
                newList = new Hashtable(viewList);
                viewList.Clear();
            }
            return newList;
        }

        public static void SaveQueue()
        {
            Hashtable viewStats = ReQueue();
            CommonDataProvider cdp = CommonDataProvider.Instance();
            cdp.SaveViewList(viewStats);
        }
    }
}
