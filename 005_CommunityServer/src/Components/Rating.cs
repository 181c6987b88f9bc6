using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// One user's rating of a post or thread.
	/// </summary>
	public class Rating
	{
		private User user;

		public Rating()
		{
			DateCreated = DateTime.Now;
		}

		public Rating(RatingType ratingType, int itemID, User user, int value) : this()
		{
			RatingType = ratingType;
			ItemID = itemID;
			User = user;
			Value = value;
		}

		public RatingType RatingType { get; set; }

		public int ItemID { get; set; }

		public int UserID { get; set; }

		/// <summary>
		/// The rating user, read on first use when only his ID is known.
		/// </summary>
		public User User
		{
			get
			{
				if (user == null && UserID > 0)
					user = Users.GetUser(UserID, false);
				return user;
			}
			set
			{
				user = value;
				UserID = value == null ? 0 : value.UserID;
			}
		}

		public int Value { get; set; }

		/// <summary>
		/// The user's earlier rating of the item, when he rates again.
		/// </summary>
		public int OldValue { get; set; }

		public DateTime DateCreated { get; set; }
	}
}
