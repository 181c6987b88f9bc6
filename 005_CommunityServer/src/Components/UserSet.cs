using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page of users with the count over all pages. A set built from IDs reads its users from
	/// the central user cache when they are asked for.
	/// </summary>
	public class UserSet
	{
		private List<User> users;
		private List<int> userIds;

		public UserSet()
		{
			users = new List<User>();
		}

		public UserSet(List<User> users)
		{
			this.users = users ?? new List<User>();
			TotalRecords = this.users.Count;
		}

		public UserSet(List<User> users, int totalRecords) : this(users)
		{
			TotalRecords = totalRecords;
		}

		public UserSet(List<int> userIds, int totalRecords)
		{
			this.userIds = userIds ?? new List<int>();
			TotalRecords = totalRecords;
		}

		public List<User> Users
		{
			get
			{
				if (users == null)
					users = new List<User>(CommunityServer.Components.Users.GetUsers(userIds));
				return users;
			}
		}

		public int TotalRecords { get; set; }

		public bool HasResults
		{
			get { return userIds != null ? userIds.Count > 0 : users.Count > 0; }
		}
	}
}
