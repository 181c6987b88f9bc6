/*
 * Turns hub pages waiting to be reindexed into Lucene documents for one site's settings ID.
 * GetDocuments fetches up to NumberOfItemsToIndex posts and builds each document with
 * SearchableHubDocument against the post's hub and categories. It also records each post ID so
 * that ResetIndexStatus in the base class can mark those posts as indexed later.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using Lucene.Net.Documents;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Enterprise.Search
{
	[Serializable]
    public class HubIndexTask : IndexTask
	{
       
		public HubIndexTask(int settingsid, int itemsToIndex)
			:base(settingsid, itemsToIndex)
		{ }

		#region Overrides of IndexTask

		public override DocumentCollection GetDocuments()
		{
			DocumentCollection docs = new DocumentCollection();
            //can't do hub search shit if hub pages aren't enabled.
            if (!HubConfiguration.Instance().EnablePages) return docs;

            // Returns an empty collection when hub pages are off. In that case no IDs are recorded
            // either.
            PostSet posts = HubSQLData.SearchReindexPosts(this.NumberOfItemsToIndex, SettingsID);
            foreach (HubPage h in posts.Posts)
			{
                SearchableHubDocument doc = new SearchableHubDocument();
                Hub y = Hubs.Components.Hubs.GetHub(h.SectionID, true, true);
                docs.Add(doc.CreateDocument(y, h, h.Categories));
                // Recorded IDs stay pending until the caller invokes ResetIndexStatus.
                AddPostIDToReset(h.PostID);
			}
			return docs;
		}

		#endregion
	}
}
