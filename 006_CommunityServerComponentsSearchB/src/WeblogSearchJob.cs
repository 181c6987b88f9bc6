#region Using directives

using System;
using System.Collections;
using CommunityServer;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

#endregion

namespace CommunityServer.Components.SearchBarrel {
	public class WeblogSearchJob : SearchJob {

		#region Constructor

		public WeblogSearchJob() {
		}

		#endregion

		#region Abstracts

		/// <summary>
		/// Only WeblogPost items are indexed, and other posts are skipped.
		/// </summary>
		public override void IndexPosts(int setSize, int settingsID) {
			WeblogDataProvider weblogProvider = WeblogDataProvider.Instance();
			PostSet ps = weblogProvider.SearchReindexPosts(setSize, settingsID);
			Hashtable words;
			int totalBodyWords;

			foreach(Post p in ps.Posts) {
				words = new Hashtable();

				totalBodyWords = 0;
				
				WeblogPost wp = p as WeblogPost;
				if (wp != null) {
					// The excerpt is indexed first, under its own location, and only when one
					// exists.
					if(wp.HasExcerpt) {
						words = Index(wp.Excerpt, words, WordLocation.Excerpt, settingsID);
					}

					words = Index(wp.Username, words, WordLocation.PostName, settingsID);
					words = Index(wp.Subject, words, WordLocation.Subject, settingsID);
					words = Index(wp.Body, words, WordLocation.Body, settingsID);
					totalBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;

					InsertIntoSearchBarrel(words, p, settingsID, totalBodyWords);
				}
			}
		}

		/// <summary>
		/// Scores a word out of 85 points: occurrence up to 20, post level up to 20, body length up
		/// to 20, locked 5 and announcement 5, plus the word's location weight. Ratings are not
		/// counted.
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

			// 2) Post Reply/Thread Ratio (up to 20 points)
			// a post with a post level of 1 and no replies gets no points
			if(post.PostLevel == 1 && post.Replies == 0) {
				postLevelWeight = 0.0;
			} else {
				// A post at level 1 with no replies scores 0 here. The value cannot go below 0,
				// but it can still reach up to 20.
				postLevelWeight = ((post.PostLevel - (post.Replies * .01)) / (post.PostLevel + post.Replies)) * 20;
				if(postLevelWeight < 0) postLevelWeight = 0.0;
			}

			// 3) Body Length (up to 20 points)
			if(totalBodyWords > 65) bodyLengthWeight = 20;
			else bodyLengthWeight = (totalBodyWords / (float) 65) * 20;

			// 5) is the post locked? (5 points)
			if(post.IsLocked) lockedOccurenceWeight = 5;

			// 6) is the thread an announcement? (5 points)
			if(post is IThread && ((IThread) post).IsAnnouncement) announcementOccurenceWeight = 5;

			// divide by 85 to get percentage
			return (occurenceMax + postLevelWeight + word.OccurenceWeight + bodyLengthWeight + lockedOccurenceWeight + 
				announcementOccurenceWeight) / (double)(85);
		}

		#endregion
	}
}
