/*
 * Collects wiki pages that are not yet indexed, turns each into a Lucene document and records its
 * page ID. ResetIndexStatus runs the base reset and then marks exactly those recorded pages as
 * indexed, so it must follow GetDocuments on the same task instance.
 */
using System;
using Lucene.Net.Documents;
using System.Collections.ObjectModel;

using CommunityServer.Wikis.Components;
using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Index Task for wikis
	/// </summary>
	public class WikiIndexTask : IndexTask
	{
		Collection<int> indexedPageIds=null;
		
		public WikiIndexTask(int settingsid, int itemsToIndex):base(settingsid,itemsToIndex){}
		
		/// <summary>
		///Returns a lucene document colleciton of wiki pages needing to be indexed

		/// </summary>
		public override DocumentCollection GetDocuments()
		{
			DocumentCollection docs = new DocumentCollection();
			
			PagedSet<Page> pages= Wikis.Components.Wikis.GetPages(false);

			if(pages!=null && pages.TotalItems>0)
			{
				indexedPageIds=new Collection<int>();

					foreach (Page page in pages.Items)
					{
					// Skipped here are null pages, pages without a wiki, pages of disabled wikis
					// and pages already flagged as indexed.
					if(page==null || page.Wiki==null || !page.Wiki.Enabled || page.IsIndexed)
						continue;

						SearchableWikiDocument wikiSearch = new SearchableWikiDocument();
						docs.Add(wikiSearch.CreateDocument(page));
						indexedPageIds.Add(page.ID);

					}
			}
			return docs;
		}

		public override void ResetIndexStatus()
		{
			base.ResetIndexStatus ();
			// If GetDocuments found no pages or never ran, no page status is updated.
			if (this.indexedPageIds != null && indexedPageIds.Count > 0)
					Wikis.Components.Wikis.UpdatePagesIndexedStatus (this.indexedPageIds, true);
		}		
	}
}
