/*
 * Holds one friendship request between two users; Requestor and Requestee load their User objects
 * on first read and keep the stored IDs in step when set, and Save hands the record to
 * Friendships.
 */
using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A friendship between two users: the requestor asked, the requestee approves.
	/// </summary>
	public class Friendship
	{
		private User requestor;
		private User requestee;

		public Friendship()
		{
			// -1 keeps IsNew true until a stored ID is assigned.
			FriendshipID = -1;
			FriendshipState = FriendshipState.NotSpecified;
			RequestMessage = string.Empty;
			CreatedDate = DateTime.Now;
			LastModifiedDate = DateTime.Now;
		}

		public int FriendshipID { get; set; }

		public int RequestorID { get; set; }

		public int RequesteeID { get; set; }

		public FriendshipState FriendshipState { get; set; }

		public string RequestMessage { get; set; }

		public DateTime CreatedDate { get; set; }

		public DateTime LastModifiedDate { get; set; }

		/// <summary>
		/// True while the friendship is not stored.
		/// </summary>
		public bool IsNew
		{
			get { return FriendshipID <= 0; }
		}

		public User Requestor
		{
			get
			{
				// Loads only for a positive ID and caches the result; with no ID the getter
				// returns null.
				if (requestor == null && RequestorID > 0)
					requestor = Users.GetUser(RequestorID, false);
				return requestor;
			}
			set
			{
				requestor = value;
				// Setting null clears the cached user but keeps the old ID, so the next read loads
				// that user again.
				if (value != null)
					RequestorID = value.UserID;
			}
		}

		public User Requestee
		{
			get
			{
				if (requestee == null && RequesteeID > 0)
					requestee = Users.GetUser(RequesteeID, false);
				return requestee;
			}
			set
			{
				requestee = value;
				if (value != null)
					RequesteeID = value.UserID;
			}
		}

		public int Save()
		{
			return Friendships.Save(this);
		}
	}
}
