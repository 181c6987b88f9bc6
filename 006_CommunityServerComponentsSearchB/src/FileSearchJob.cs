using System;
using System.Collections;
using CommunityServer.Files.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class FileSearchJob : SearchJob
	{
		public FileSearchJob() : base() {}

        public override void IndexPosts(int setSize, int settingsID)
        {
            // One batch of up to setSize posts is indexed on each call. Each post starts a fresh
            // word table, so words from one post never add to another's.
            PostSet ps = FileGalleryDataProvider.Instance().SearchReindexPosts(setSize, settingsID);
			Hashtable col;
			int numBodyWords;
			
			foreach (Post p in ps.Posts)
			{
				col = new Hashtable();
				numBodyWords = 0;

                // index file posts
				if (p is Entry)
				{
					Entry tp = p as Entry;
					col = Index(tp.Username, col, WordLocation.Username, settingsID); // Index the author
					col = Index(tp.Subject, col, WordLocation.PostSubject, settingsID); // Index the subject
					// The filename is indexed as subject words only when it differs from the
					// subject, so the same words are not counted twice.
					if (tp.Subject != tp.AttachmentFilename)
					{
						col = Index(tp.AttachmentFilename, col, WordLocation.PostSubject, settingsID); // Index the attachment filename for the file
					}
					col = Index(tp.Body, col, WordLocation.PostBody, settingsID); // Index the body
					
					// Count up the number of words after indexing all the words for the post.  We need this to compare
					// across all posts in the application.
                    numBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;
					
					InsertIntoSearchBarrel(col, p, settingsID, numBodyWords);
				}
                // Index Comments
                if (p is EntryComment)
                {
                    EntryComment tp = p as EntryComment;
                    col = Index(tp.Username, col, WordLocation.Username, settingsID); // Index the author
                    col = Index(tp.Body, col, WordLocation.PostBody, settingsID); // Index the body
                    // Count up the number of words after indexing all the words for the post.  We need this to compare
                    // across all posts in the application.
                    numBodyWords = SearchTerms.CleanSearchTerms(p.Body).Length;

                    InsertIntoSearchBarrel(col, p, settingsID, numBodyWords);
                }
            }
        }

        /// <summary>
        /// This matches the gallery ranking step for step, except that the sum is divided by 75
        /// instead of 85, so the same inputs give file posts a higher rank.
        /// </summary>
        protected override double CalculateWordRank(Word word, Post post, int totalBodyWords)
        {
            int wordOccurenceScore = 0;
            double postLevelScore = 0.0;
            double wordCountScore = 0.0;

            // The occurence of the word in the post is worth up to 20 points.
            wordOccurenceScore = (word.Occurence * 2);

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
                postLevelScore = ((double)post.PostLevel - ((double)post.Replies * 0.01)) / ((double)post.PostLevel + (double)post.Replies) * 20.0;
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
                wordCountScore = (float)totalBodyWords / 65f * 20f;
            }

            int ratingPoints = 0;
            double ratingAverageScore = 0.0;

            if (post is IThread)
            {
                IThread thread = (IThread)post;

                if (thread.TotalRatings > 0)
                {
                    // More than 25 ratings earn 5 points, and 1 to 10 ratings earn 1 point.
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
            return (((double)wordOccurenceScore +
                postLevelScore +
                word.OccurenceWeight +
                wordCountScore +
                (double)ratingPoints + ratingAverageScore) / 75.0);
        }
	}
}
