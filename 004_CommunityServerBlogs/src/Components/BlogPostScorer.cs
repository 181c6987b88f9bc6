#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

#endregion

namespace CommunityServer.Blogs.Components
{
  /// <summary>
  /// Class that implements the scoring routine for computing the score
  /// </summary>
  public class BlogPostScorer
  {
    private ArrayList _posts;

    /// <summary>
    /// Constructor for scoring
    /// </summary>
    /// <param name="weblogposts"></param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    public BlogPostScorer(IList weblogposts, int pageIndex, int pageSize)
    {
      // All work happens here, so Posts() returns the finished page right after construction.
      Score(weblogposts, pageIndex, pageSize);
    }

    /// <summary>
    /// Return the sorted posts
    /// </summary>
    /// <returns></returns>
    public ArrayList Posts()
    {
      // Holds only the requested page, in descending score order; it is empty when the page lies
      // past the end of the list.
      return _posts;
    }

    /// <summary>
    /// Class used as a temporary holder for the scoring information
    /// </summary>
    private class ScoredPost
    {
      public double Score;
      public WeblogPost Post;
      /// <summary>
      /// Position in the input list, kept only for the debug table.
      /// </summary>
      public int Index;
      public int DateRank;
      public int RatingsRank;
      public int CommentsRank;
      public int ViewsRank;
    }

    /// <summary>
    /// Compare method for Scoring
    /// </summary>
    private class ScoreSorter : IComparer
    {

      #region IComparer Members

      public int Compare(object x, object y)
      {
        BlogPostScorer.ScoredPost xsp = x as ScoredPost;
        BlogPostScorer.ScoredPost ysp = y as ScoredPost;
        // Arguments are reversed so the sort is descending: a higher score comes first.
        return ysp.Score.CompareTo(xsp.Score);
      }

      #endregion
    }

    /// <summary>
    /// Class implementing the sorting for ranking values
    /// </summary>
    private class RankSorter : IComparer
    {
      private SortByItem _sbi;

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="sbi"></param>
      public RankSorter(SortByItem sbi)
      {
        _sbi = sbi;
      }
      #region IComparer Members

      /// <summary>
      /// Sorts ascending, so the smallest value (oldest date, fewest comments, views or ratings)
      /// gets rank 1 and the largest gets rank n.
      /// </summary>
      public int Compare(object x, object y)
      {
        BlogPostScorer.ScoredPost xsp = x as ScoredPost;
        BlogPostScorer.ScoredPost ysp = y as ScoredPost;

        WeblogPost xp = xsp.Post as WeblogPost;
        WeblogPost yp = ysp.Post as WeblogPost;

        switch (_sbi)
        {
          case SortByItem.Date:
            return xp.PostDate.CompareTo(yp.PostDate);
          case SortByItem.Ratings:
            int xratingSum = xp.RatingSum;
            return xratingSum.CompareTo(yp.RatingSum);
          case SortByItem.Comments:
            int xCount = xp.Replies;
            return xCount.CompareTo(yp.Replies);
          case SortByItem.Views:
            return xp.Views.CompareTo(yp.Views);
          default:
            // An unknown sort key makes every pair equal, so the ranks follow whatever order the
            // sort leaves.
            return 0;
        }
      }
      #endregion
    }

    /// <summary>
    /// enumeration used to identify the items to sort by
    /// </summary>
    private enum SortByItem
    {
      Date = 0,
      Ratings = 1,
      Comments = 2,
      Views = 3
    }

    /// <summary>
    /// Implements the sorting and ranking of the raw post data
    /// </summary>
    /// <param name="unScoredPosts"></param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    private void Score(IList unScoredPosts, int pageIndex, int pageSize)
    {
      ArrayList al = new ArrayList(unScoredPosts.Count);
      ScoredPost sp;
      int i = 0;
      // Each element must be a WeblogPost, because the foreach casts every element and throws on
      // any other type.
      foreach (WeblogPost wp in unScoredPosts)
      {
        sp = new ScoredPost();
        sp.Post = wp as WeblogPost;
        sp.Index = i;
        i++;
        // ArrayList.Sort is not stable, so tied posts can get different ranks from one call to the
        // next.
        al.Add(sp);
      }

      // sort 'em by date
      al.Sort(new RankSorter(SortByItem.Date));
      // assign Date ranking
      for (int ii = 0; ii < al.Count; ii++)
      {
        (al[ii] as ScoredPost).DateRank = ii + 1;
      }

      // sort by comments
      al.Sort(new RankSorter(SortByItem.Comments));
      // assign Comments ranking
      for (int ii = 0; ii < al.Count; ii++)
      {
        (al[ii] as ScoredPost).CommentsRank = ii + 1;
      }

      // sort by views
      al.Sort(new RankSorter(SortByItem.Views));
      // assign views ranking
      for (int ii = 0; ii < al.Count; ii++)
      {
        (al[ii] as ScoredPost).ViewsRank = ii + 1;
      }

      // Sort by ratings
      al.Sort(new RankSorter(SortByItem.Ratings));
      // assign ratings ranking
      for (int ii = 0; ii < al.Count; ii++)
      {
        (al[ii] as ScoredPost).RatingsRank = ii + 1;
      }

      // now assign "scores"
      WeblogConfiguration wc = WeblogConfiguration.Instance(true);
      // Higher ranks mean larger values, so with positive factors the most recent and most active
      // posts score highest. For example, date rank 10 × 2 + ratings 3 × 1 + views 5 × 1 +
      // comments 4 × 1 = 32.
      foreach (ScoredPost s in al)
      {
        ComputeScore(s, wc);
      }

      // sort one more time
      al.Sort(new ScoreSorter());

      // Page index is zero-based. For example, pageIndex 2 and pageSize 10 take sorted positions
      // 20 to 29.
      int startIndex = pageIndex * pageSize;
      int endIndex = (1 + pageIndex) * pageSize;
      // Clamps the last page. With 25 posts that page yields positions 20 to 24, and a page
      // starting past the end yields nothing.
      if (endIndex > al.Count)
        endIndex = al.Count;

      _posts = new ArrayList(pageSize);
      // A negative pageIndex gives an empty result and does not throw.
      if (startIndex >= 0)
      {
        ScoredPost tempPost;
        for (int i2 = startIndex; i2 < endIndex; i2++)
        {
          tempPost = al[i2] as ScoredPost;
          _posts.Add(tempPost.Post);
        }
      }


    }

    /// <summary>
    /// Method that uses the ranks and the configuration values to compute the score.
    /// </summary>
    /// <param name="post"></param>
    /// <param name="config"></param>
    private void ComputeScore(ScoredPost post, WeblogConfiguration config)
    {
      // Each score is a weighted sum of ranks, not of the raw counts, so only the relative order
      // within this batch matters.
      post.Score = (post.DateRank * config.DateScoreFactor) +
                    (post.RatingsRank * config.RatingScoreFactor) +
                    (post.ViewsRank * config.ViewScoreFactor) +
                    (post.CommentsRank * config.CommentScoreFactor);

    }

    /// <summary>
    /// for Debug time only
    /// </summary>
    /// <param name="sp"></param>
    /// <param name="i"></param>
    /// <param name="len"></param>
    /// <param name="config"></param>
    [Conditional("DEBUG")]
    private void SetDebuggingHelp(ScoredPost sp, int i, int len, WeblogConfiguration config)
    {
      //inverted rank indexes
      int[] arr = new int[len];
      int ii = 0;
      // Builds a reversed lookup where arr[rank - 1] equals len - rank. The table then shows 1 for
      // the largest value instead of the smallest.
      for (int x = len - 1; x >= 0; x--)
      {
        arr[x] = ii;
        ii++;
      }

      sp.Post.SetExtendedAttribute("PostScore", sp.Score.ToString());
      sp.Post.SetExtendedAttribute("PostRank", (i + 1).ToString());
      sp.Post.SetExtendedAttribute("PostIndex", sp.Index.ToString());
      sp.Post.SetExtendedAttribute("DateRank", sp.DateRank.ToString());
      sp.Post.SetExtendedAttribute("CommentsRank", sp.CommentsRank.ToString());
      sp.Post.SetExtendedAttribute("ViewsRank", sp.ViewsRank.ToString());
      sp.Post.SetExtendedAttribute("RatingsRank", sp.RatingsRank.ToString());

      StringBuilder sb = new StringBuilder();

      sb.Append("<table border = \"1\" cellpadding=\"3\" cellspacing=\"3\">");
      sb.Append("<tr>");
      sb.Append("<th>Item</th><th>Value</th>");
      sb.Append("<th>Item</th><th>Value</th><th>Score</th>");
      sb.Append("</tr>");
      sb.Append("<tr>");
      sb.AppendFormat("<td>Rank</td><td>{0}</td>", i + 1);
      // Rank fields start at 1, so subtracting 1 gives the array index. A rank of 0, meaning not
      // yet assigned, would be out of range.
      sb.AppendFormat("<td>Date</td><td>{0}</td>", arr[sp.DateRank - 1] + 1);
      sb.AppendFormat("<td>{0} * {1} = {2}</td>",
                      sp.DateRank,
                      config.DateScoreFactor,
                      sp.DateRank * config.DateScoreFactor);
      sb.Append("</tr>");
      sb.Append("<tr>");
      sb.AppendFormat("<td>Score</td><td>{0}</td>", sp.Score);
      sb.AppendFormat("<td>Comments</td><td>{0}</td>", arr[sp.CommentsRank - 1] + 1);
      sb.AppendFormat("<td>{0} * {1} = {2}</td>",
                      sp.CommentsRank,
                      config.CommentScoreFactor,
                      sp.CommentsRank * config.CommentScoreFactor);
      sb.Append("</tr>");
      sb.Append("<tr>");
      sb.AppendFormat("<td>Index</td><td>{0}</td>", sp.Index);
      sb.AppendFormat("<td>Ratings</td><td>{0}</td>", arr[sp.RatingsRank - 1] + 1);
      sb.AppendFormat("<td>{0} * {1} = {2}</td>",
                      sp.RatingsRank,
                      config.RatingScoreFactor,
                      sp.RatingsRank * config.RatingScoreFactor);
      sb.Append("</tr>");
      sb.Append("<tr>");
      sb.Append("<td colspan=\"2\">&nbsp;</td>");
      sb.AppendFormat("<td>Views</td><td>{0}</td>", arr[sp.ViewsRank - 1] + 1);
      sb.AppendFormat("<td>{0} * {1} = {2}</td>",
                      sp.ViewsRank,
                      config.ViewScoreFactor,
                      sp.ViewsRank * config.ViewScoreFactor);
      sb.AppendFormat("<tr><td colspan = \"4\" align=\"right\"><b>Total</b></td><td>{0}</td></tr>",
                      sp.Score);
      sb.Append("</tr>");
      sb.Append("</table>");
      sp.Post.SetExtendedAttribute("debugScore", sb.ToString());
    }
  }
}
