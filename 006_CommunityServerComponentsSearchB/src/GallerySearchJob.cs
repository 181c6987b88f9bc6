using System;
using System.Collections;
using CommunityServer.Galleries.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Components.SearchBarrel
{	
	public class GallerySearchJob : SearchJob
	{
        public GallerySearchJob() : base() {}

        public override void IndexPosts(int setSize, int settingsID)
		{
			PostSet ps = GalleryDataProvider.Instance().SearchReindexPosts(setSize, settingsID);

			Hashtable col;
			int numBodyWords;
			
			foreach (Post p in ps.Posts)
			{
				col = new Hashtable();
				numBodyWords = 0;

				if (p is GalleryPost)
				{
					GalleryPost tp = p as GalleryPost;
					col = Index(tp.Username, col, WordLocation.Username, settingsID); // Index the author
					col = Index(tp.Subject, col, WordLocation.PostSubject, settingsID); // Index the subject
					// Pictures also get their attachment filename indexed as subject words, but
					// only when it differs from the subject, so the same words are not counted
					// twice.
					if (tp.GalleryPostType == Galleries.Components.GalleryPostType.Picture && tp.Subject != tp.AttachmentFilename)
					{
						col = Index(tp.AttachmentFilename, col, WordLocation.PostSubject, settingsID); // Index the attachment filename for the picture
					}
					col = Index(tp.Body, col, WordLocation.PostBody, settingsID); // Index the body
					
					// Count up the number of words after indexing all the words for the post.  We need this to compare
					// across all posts in the application.
                    numBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;
					
					InsertIntoSearchBarrel(col, p, settingsID, numBodyWords);
				}
			}
		}

		/// <summary>
		/// Each part is capped, then the sum is divided by 85 to bring the rank onto a common
		/// scale.
		/// </summary>
		protected override double CalculateWordRank(Word word, Post post, int totalBodyWords)
		{
			int wordOccurenceScore = 0;
			double postLevelScore = 0.0;
			double wordCountScore = 0.0;

			// The occurence of the word in the post is worth up to 20 points.
			wordOccurenceScore = (word.Occurence*2);

			// Ten or more occurrences already reach the cap. For example, 7 occurrences give 14
			// points.
			if (wordOccurenceScore > 20)
				wordOccurenceScore = 20;

			// The post level is worth up to 20 points, normalized by the replies.
			if (post.PostLevel == 1 && post.Replies == 0)
			{
				postLevelScore = 0;
			}
			else
			{
				// More replies lower the score, and a negative result is clamped to zero. For
				// example, PostLevel 2 with 3 replies gives (2 - 0.03) / 5 * 20 = 7.88.
				postLevelScore = ((double) post.PostLevel - ((double) post.Replies * 0.01)) / ((double) post.PostLevel + (double) post.Replies) * 20.0;
				if (postLevelScore < 0)
					postLevelScore = 0;
			}

			// Word count compared to max is worth up to 20 points.
			if (totalBodyWords > 65)
			{
				wordCountScore = 20.0;
			}
			else
			{
				// Bodies of 65 words or more score the full 20. For example, 13 words give 13 / 65
				// * 20 = 4.
				wordCountScore = (float) totalBodyWords / 65f * 20f;
			}

			int ratingPoints = 0;
			double ratingAverageScore = 0.0;
			
			// Only posts implementing IThread that have at least one rating earn rating points.
			// Any other post adds nothing here.
			if (post is IThread)
			{
				IThread thread = (IThread) post;

				if (thread.TotalRatings > 0)
				{
					if (thread.TotalRatings > 25)
					{
						ratingPoints = 5;
					}
					else if (thread.TotalRatings > 20)
					{
						ratingPoints = 4;
					}
					else if (thread.TotalRatings > 15)
					{
						ratingPoints = 3;
					}
					else if (thread.TotalRatings > 10)
					{
						ratingPoints = 2;
					}
					else
					{
						ratingPoints = 1;
					}

					ratingAverageScore = thread.RatingAverage * 2.0;
				}
			}			

			// Return the normalized sum of the weights
			return (((double) wordOccurenceScore +
				postLevelScore +
				word.OccurenceWeight +
				wordCountScore +
				(double) ratingPoints + ratingAverageScore ) / 85.0);
		}
	}
}
