/*
 * Indexes a batch of media gallery posts into the search barrel and supplies the score given to
 * each indexed word. IndexPosts fetches up to setSize posts due for reindexing in one site. It
 * collects words from the author name, subject, attachment filename and body through the shared
 * SearchJob.Index helper, using a fresh table for each post. It then passes the table to
 * InsertIntoSearchBarrel, which calls back into CalculateWordRank for every word before storing
 * it.
 */
using System;
using System.Collections;

using Valbeto.Tasks;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class MediaGallerySearchJob : SearchJob
	{
		public MediaGallerySearchJob() : base()
		{
		}

    public override void IndexPosts(int setSize, int settingsID)
    {
      MediaGalleryDataProvider mediaDataProvider = MediaGalleryDataProvider.Instance();
      PostSet postSet = mediaDataProvider.SearchReindexPosts(setSize, settingsID);

      foreach (Post post in postSet.Posts)
      {
        Hashtable words       = new Hashtable();
        int totalBodyWords    = 0;
        // Posts that are not MediaGalleryPost are skipped entirely and nothing is inserted for
        // them.
        MediaGalleryPost galleryPost = post as MediaGalleryPost;
        if (galleryPost != null)
        {
          words = SearchJob.Index(galleryPost.Username, words, WordLocation.TitleTag, settingsID);
          words = SearchJob.Index(galleryPost.Subject, words, WordLocation.BodyTag, settingsID);
          // The comparison is ordinal and case-sensitive, so a filename that differs only in case
          // is still indexed.
          if ( galleryPost.Subject != galleryPost.AttachmentFilename )  //Don't duplicate the words being indexed.
          {
            words = SearchJob.Index(galleryPost.AttachmentFilename, words, WordLocation.BodyTag, settingsID);
          }
          words = SearchJob.Index(galleryPost.Body, words, WordLocation.HeadingTag, settingsID);

          // This counts every cleaned term of the body, including short and ignored words that
          // Index drops.
          totalBodyWords = SearchTerms.CleanSearchTerms(post.Body).Length;
          InsertIntoSearchBarrel(words, post, settingsID, totalBodyWords);
        }
      }
    }


    /// <summary>
    /// Adds an occurrence score (max 20), a position score, a length score (max 20), a rating band
    /// (0 to 5), twice the rating average and the word's OccurenceWeight, then divides by 75.
    /// </summary>
    protected override double CalculateWordRank(Word word, Post post, int totalBodyWords)
    {
      int wordOccurrence      = 0;
      double parentAverage    = 0;
      double wordLength       = 0;
      double lastWeight       = 0;
      int rating              = 0;

      // Base the number of points for this word @ 20
      // number of occurrences - 2 points per occurrence
      // maximum 20

      wordOccurrence            = (int)(word.Occurence * 2);
      if ( wordOccurrence > 20 )
      {
        wordOccurrence = 20;
      }

      // Base the number of points for this word @ 20
      // max = 20

      if ( post.PostLevel == 1 && post.Replies == 0 )
      {
        parentAverage = 0;
      }
      else
      {
        // For PostLevel 2 with 3 replies: (2 - 0.03) / 5 * 20 = 7.88.
        parentAverage = ( post.PostLevel - (post.Replies * .01) ) / (post.PostLevel + post.Replies) * 20;

        if ( parentAverage < 0 )
        {
          parentAverage = 0;
        }
      }

      // total word length of post
      // max = 20

      if ( totalBodyWords  > 65 )
      {
        wordLength = 20;
      }
      else 
      {
        // For 26 body words: 26 / 65 * 20 = 8; from 66 words on the score is capped at 20.
        wordLength = ( ( totalBodyWords  ) / 65f * 20f );
      }


      if (post is IThread)
      {
        IThread t = (IThread)post;

        if (t.TotalRatings > 0)
        {
          // Bands by rating count: 18 ratings give 3 and 26 or more give 5.
          if (t.TotalRatings > 25)
            rating = 5;
          else if (t.TotalRatings > 20)
            rating = 4;
          else if (t.TotalRatings > 15)
            rating = 3;
          else if (t.TotalRatings > 10)
            rating = 2;
          else
            rating = 1;

          lastWeight = ((t.RatingAverage) * 2);
        }
      }

      // Example: a non-thread reply-less top-level post, a word seen 3 times (6 points) and 130
      // body words (20) gives (26 + OccurenceWeight) / 75.
      return ( wordOccurrence + parentAverage + word.OccurenceWeight + wordLength + rating + lastWeight ) / 75;

    }
	}
}
