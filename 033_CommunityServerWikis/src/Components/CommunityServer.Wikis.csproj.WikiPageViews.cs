/*
 * Keeps an in-memory view count per wiki page ID in a single shared instance. Increment adds one
 * under the lockbox lock, and SavePageViews swaps the counts out under the same lock and writes
 * them to the database.
 */
namespace CommunityServer.Wikis.Components
{
    using System;
    using System.Collections.Generic;
    using Valbeto.Common.Components;
    using CommunityServer.Wikis.Components;
    using CommunityServer.Components;

    [Serializable]
    internal class WikiPageViews : SingleKeyLockbox<int, int>
    {
        protected override int GetPrimaryKeyFromValue(int value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Supplies 0 for any page ID and reports success, so a page without a count starts from
        /// zero.
        /// </summary>
        protected override bool TryLoadByPrimaryKey(int pageID, out int value)
        {
            value = 0;
            return true;
        }

        public void Increment(int pageID)
        {
            lock (_SingleKeyLocker)
            {
                int currentValue = this[pageID] + 1;
                SetValueForPrimary(pageID, currentValue);
            }
        }

        private class _Nested
        {
                // Explicit static constructor to tell C# compiler
                // not to mark type as beforefieldinit
            static _Nested() { }            
            internal static readonly WikiPageViews _instance = new WikiPageViews();
        }

        public static WikiPageViews Instance
        {
            get { return _Nested._instance; }
        }

        public void SavePageViews()
        {
            Dictionary<int, int> tempContainer = new Dictionary<int, int>();
            lock (_SingleKeyLocker)
            {
                foreach (KeyValuePair<int, int> kvp in _PrimaryLockbox)
                    tempContainer.Add(kvp.Key, kvp.Value);
                // Copying and clearing under one lock means a view counted during the database
                // write lands in the emptied store for the next save.
                Clear();
            }
            //Save to DB
            Wikis.SavePageViewList(tempContainer);
        }
    }
}
