#region Using directives

using System;
using System.Collections;
using CommunityServer;
using CommunityServer.Discussions;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;

#endregion

namespace CommunityServer.Components.SearchBarrel {
	public class ForumsSearchJob : SearchJob {

		#region Constructor

		public ForumsSearchJob() {
		}

		#endregion

		#region Abstracts

		/// <summary>
		/// Each post gets its own word table, so counts never carry over from one post to the next.
		/// </summary>
		public override void IndexPosts(int setSize, int settingsID) {
			ForumDataProvider forumProvider = ForumDataProvider.Instance();
			PostSet ps = forumProvider.SearchReindexPosts(setSize, settingsID);
			Hashtable words;
			int totalBodyWords;
			
			foreach(Post p in ps.Posts) {
				words = new Hashtable();

				totalBodyWords = 0;
				
				words = Index(p.Username, words, WordLocation.PostName, settingsID);
				words = Index(p.Subject, words, WordLocation.Subject, settingsID);
				words = Index(p.Body, words, WordLocation.Body, settingsID);
				totalBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;

				InsertIntoSearchBarrel(words, p, settingsID, totalBodyWords);
			}
		}

		/// <summary>
		/// Scores a word out of 100 points. For example, 4 occurrences give 8, 100 body words give
		/// 20, a locked post adds 5, 12 ratings add 2 and an average of 4 adds 8.
		/// </summary>
		protected override double CalculateWordRank(Word word, Post post, int totalBodyWords) {
			int occurenceMax = 0;
			double postLevelWeight = 0.0;
			double bodyLengthWeight = 0.0;
			int lockedOccurenceWeight = 0;
			int announcementOccurenceWeight = 0;
			double ratingTotal = 0.0;
			int totalRatings = 0;

			// here's we how ranking happens:
			// 1) word occurence  (up to 20 points)
			occurenceMax = word.Occurence * 2;
			if(occurenceMax > 20) occurenceMax = 20;

			// 2) Post Reply/Thread Ratio (up to 20 points)
			// a post with a post level of 1 and no replies gets no points
			if(post.PostLevel == 1 && post.Replies == 0) {
				postLevelWeight = 0.0;
			} else {
				// Example: level 2 with 3 replies gives (2 - 0.03) / 5 * 20, which is about 7.88.
				// The value is clamped at 0, because the replies term can make it negative.
				postLevelWeight = ((post.PostLevel - (post.Replies * .01)) / (post.PostLevel + post.Replies)) * 20;
				if(postLevelWeight < 0) postLevelWeight = 0.0;
			}

			// 3) Body Length (up to 20 points)
			if(totalBodyWords > 65) bodyLengthWeight = 20;
			else bodyLengthWeight = (totalBodyWords / (float) 65) * 20;

			// 5) is the post locked? (5 points)
			if(post.IsLocked) lockedOccurenceWeight = 5;

			if(post is IThread) {
				IThread thread = (IThread) post;
				// 6) is the thread an announcement? (5 points)
				if(thread.IsAnnouncement) announcementOccurenceWeight = 5;

				// 7) how many ratings does the thread have? (up to 5 points)
				// 8) what is the thread's rating? (up to 10 points)
				if(thread.TotalRatings > 0) {
					// The tiers are strict, so exactly 25 ratings still give 4 points.
					if(thread.TotalRatings > 25) totalRatings = 5;
					else if(thread.TotalRatings > 20) totalRatings = 4;
					else if(thread.TotalRatings > 15) totalRatings = 3;
					else if(thread.TotalRatings > 10) totalRatings = 2;
					else totalRatings = 1;
						
					// A 5-point average gives the full 10 points.
					ratingTotal = thread.RatingAverage * 2;
				}
			}

			// divide by 100 to get percentage
			return (occurenceMax + postLevelWeight + word.OccurenceWeight + bodyLengthWeight + lockedOccurenceWeight + 
				announcementOccurenceWeight + totalRatings + ratingTotal) / (double)(100);
		}

		#endregion
	}
}
