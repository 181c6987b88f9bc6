/*
 * Builds the service's rating list for a post: the post's average and sum are copied directly, and
 * individual ratings are fetched by the post's thread and each mapped to a serialized item with
 * its user info.
 */
using System.Linq;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Services.Membership;

namespace CommunityServer.WebServices.Services.Common
{
  public class Ratings
  {
    private Ratings() { }

    public static RatingListSerialized GetRatings(Post csPost, string restUrl)
    {
      RatingListSerialized ratings = new RatingListSerialized();
      ratings.Average = csPost.RatingAverage;
      ratings.Sum = csPost.RatingSum;

      // Individual ratings are only fetched when the post reports at least one; with zero, Items
      // is left as the new object leaves it.
      if (csPost.TotalRatings > 0)
      {
        System.Collections.ArrayList ratingItems = new System.Collections.ArrayList();
        foreach (Rating csRating in CommunityServer.Components.Ratings.GetRatings(RatingType.Thread, csPost.ThreadID))
        {
          ratingItems.Add(GetRating(csRating));
        }
        ratings.Items = (RatingSerialized[])ratingItems.ToArray(typeof(RatingSerialized));
      }

      return ratings;
    }

    public static RatingSerialized GetRating(Rating csRating)
    {
      RatingSerialized rating = new RatingSerialized();
      rating.ItemId = csRating.ItemID;
      rating.UserInfo = UsersFactory.GetUserInfo(csRating.User);
      rating.Value = csRating.Value;
      rating.OldValue = csRating.OldValue;

      return rating;
    }

    /// <summary>
    /// Returns one user's rating of a thread straight from the components layer.
    /// </summary>
    public static int GetThreadRating(int threadID, int userid)
    {
      return CommunityServer.Components.Ratings.GetRating(RatingType.Thread, threadID, userid);
    }
  }
}
