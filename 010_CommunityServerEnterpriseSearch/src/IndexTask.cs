/*
 * Base class for batch indexing jobs tied to one settings ID and a batch size. A subclass's
 * GetDocuments produces documents and, through AddPostIDToReset, remembers which posts they came
 * from. After the documents are written, ResetIndexStatus marks every remembered post as locally
 * indexed and empties the list. The expected order is therefore GetDocuments, then
 * ResetIndexStatus.
 */
using System;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
	[Serializable]
    public abstract class IndexTask
	{
        private int _settingsID;
        private int _numberOfItemsToIndex;
        private bool _debug;

        /// <summary>
        /// Holds boxed ints. ResetIndexStatus converts them with ToArray(typeof(int)), so only ints
        /// may be added.
        /// </summary>
        private ArrayList ids = new ArrayList();

        public IndexTask(int settingsid, int itemsToIndex)
        {
            _settingsID = settingsid;
            _numberOfItemsToIndex = itemsToIndex;
        }

        public int SettingsID { get { return _settingsID; } }
        public int NumberOfItemsToIndex { get { return _numberOfItemsToIndex; } }

		public abstract DocumentCollection GetDocuments();

        protected void AddPostIDToReset(int id)
        {
            ids.Add(id);
        }

        public virtual void ResetIndexStatus()
        {
            int[] id = (int[]) ids.ToArray(typeof(int));
            ResetPostIds(id);
            // Clearing after the update keeps a later batch on the same task from resending these
            // IDs.
            ids.Clear();
        }

        protected virtual void ResetPostIds(int[] idList)
        {
            CommonDataProvider.Instance().UpdatePostIndexStatus(SettingsID, idList,
                                                                PostSearchStatus.
                                                                    LocallyIndexed);
        }
	}
}
