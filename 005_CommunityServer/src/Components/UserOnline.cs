using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A member or guest seen on the site: where he was last (Location, Link) and when.
	/// Guests share the anonymous user's ID and are told apart by their tracking ID.
	/// </summary>
	public class UserOnline
	{
		private User user;

		public UserOnline(int userID) : this(userID, Guid.Empty)
		{
		}

		public UserOnline(int userID, Guid anonymousId)
		{
			UserID = userID;
			AnonymousId = anonymousId;
			LastActivity = DateTime.Now;
			Location = string.Empty;
			Link = string.Empty;
		}

		public int UserID { get; set; }

		public Guid AnonymousId { get; set; }

		public DateTime LastActivity { get; set; }

		public string Location { get; set; }

		public string Link { get; set; }

		public User User
		{
			get
			{
				if (user == null)
					user = Users.GetUser(UserID, false);
				return user;
			}
		}
	}
}
