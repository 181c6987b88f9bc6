using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The ratings users gave to posts and threads.
	/// </summary>
	public static class Ratings
	{
		/// <summary>
		/// All ratings of the item, newest first.
		/// </summary>
		public static List<Rating> GetRatings(RatingType ratingType, int itemID)
		{
			List<Rating> ratings = CommonDataProvider.Instance().GetRatings(ratingType, itemID) ?? new List<Rating>();
			ratings.Sort(delegate(Rating a, Rating b) { return b.DateCreated.CompareTo(a.DateCreated); });
			return ratings;
		}

		/// <summary>
		/// Stores the user's rating of the item (replacing an earlier one of the same user) and
		/// gives the item's new number of ratings and their sum.
		/// </summary>
		/// <summary>The user's rating of the item, or -1 when he has not rated it.</summary>
		public static int GetRating(RatingType ratingType, int itemID, int userID)
		{
			foreach (Rating rating in GetRatings(ratingType, itemID))
				if (rating.UserID == userID)
					return rating.Value;
			return -1;
		}

		public static void Rate(Rating rating)
		{
			int ratingCount, ratingSum;
			Rate(rating, out ratingCount, out ratingSum);
		}

		public static void Rate(Rating rating, out int ratingCount, out int ratingSum)
		{
			CommonDataProvider.Instance().Rate(rating, out ratingCount, out ratingSum);
		}

		/// <summary>
		/// The page of the ratings the query asks for (ratings of other items or types are left
		/// out); totalRecords is the number of matching ratings.
		/// </summary>
		public static List<Rating> Filter(List<Rating> ratings, RatingQuery query, out int totalRecords)
		{
			List<Rating> matching = new List<Rating>();
			if (ratings != null)
			{
				foreach (Rating rating in ratings)
				{
					if (rating.RatingType == query.RatingType && (query.ItemID < 0 || rating.ItemID == query.ItemID))
						matching.Add(rating);
				}
			}

			totalRecords = matching.Count;
			if (query.PageSize <= 0)
				return matching;

			int start = query.PageIndex * query.PageSize;
			if (start >= matching.Count)
				return new List<Rating>();
			return matching.GetRange(start, System.Math.Min(query.PageSize, matching.Count - start));
		}
	}
}
