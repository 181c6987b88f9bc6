/*
 * Indexes hub pages for search. IndexPosts exits unless hub pages are enabled, then fetches
 * approved, searchable, unindexed pages, gathers words from each page's author name, subject,
 * differing attachment filename and body, and passes them with the body word count to
 * InsertIntoSearchBarrel; CalculateWordRank scores a word from that data.
 */
#region Using directives

using System;
using System.Collections;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

#endregion

namespace CommunityServer.Components.SearchBarrel {
	public class HubSearchJob : SearchJob {
		public HubSearchJob() {
		}
		
		public override void IndexPosts(int setSize, int settingsID) {
			// if we're not enabled, exit
			if(!CommunityServer.Hubs.Components.HubConfiguration.Instance().EnablePages) {
				return;
			}

			CommunityServer.Hubs.Components.HubThreadQuery threadQuery = new CommunityServer.Hubs.Components.HubThreadQuery();
			// setSize becomes the query's page size, and only the first page is requested.
			threadQuery.FirstPageOnly = true;
			threadQuery.PageSize = setSize;
			threadQuery.IncludeCategories = true;
			threadQuery.OnlyApproved = true;
			threadQuery.SortBy = CommunityServer.Hubs.Components.HubPageSortBy.DisplayOrder;
			threadQuery.SortOrder = SortOrder.Ascending;
			threadQuery.IgnorePermissions = true;
			threadQuery.IsSearchReindexPostQuery = true;
			threadQuery.OnlySearchable = true;
			threadQuery.OnlyUnindexed = true;
			ThreadSet ts = HubDataProvider.Instance().GetHubPages(threadQuery);
			Hashtable words;
			int totalBodyWords;
			
			foreach(Post p in ts.Threads) {
				words = new Hashtable();

				totalBodyWords = 0;

				// Entries that are not HubPage instances are skipped without being indexed.
				HubPage page = p as HubPage;
				if (page != null) {
					words = Index(page.Username, words, WordLocation.PostName, settingsID);
					words = Index(page.Subject, words, WordLocation.Subject, settingsID);
					
					// The attachment filename is indexed as subject text only when it differs from
					// the subject, so identical text is not indexed a second time.
					if(page.HasAttachment && page.Subject != page.AttachmentFilename) {
						words = Index(page.AttachmentFilename, words, WordLocation.Subject, settingsID);
					}
					
					words = Index(page.Body, words, WordLocation.Body, settingsID);
					totalBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;

					InsertIntoSearchBarrel(words, p, settingsID, totalBodyWords);
				}
			}
		}
		
		/// <summary>
		/// The score adds occurrence points (twice the count, capped at 20), the word's
		/// OccurenceWeight and body-length points (20 above 65 words, else proportional, so 26
		/// words give 8), then divides by 75; the post-level, locked and announcement terms stay 0
		/// here.
		/// </summary>
		protected override double CalculateWordRank(Word word, Post post, int totalBodyWords) {
			int occurenceMax = 0;
			double postLevelWeight = 0.0;
			double bodyLengthWeight = 0.0;
			int lockedOccurenceWeight = 0;
			int announcementOccurenceWeight = 0;

			// here's we how ranking happens:
			// 1) word occurence  (up to 20 points)
			occurenceMax = word.Occurence * 2;
			if(occurenceMax > 20) occurenceMax = 20;

			// 2) Body Length (up to 20 points)
			if(totalBodyWords > 65) bodyLengthWeight = 20;
			else bodyLengthWeight = (totalBodyWords / (float) 65) * 20;

			// divide by 75 to get percentage
			return (occurenceMax + postLevelWeight + word.OccurenceWeight + bodyLengthWeight + lockedOccurenceWeight + 
				announcementOccurenceWeight) / (double)(75);
		}
	}
}
