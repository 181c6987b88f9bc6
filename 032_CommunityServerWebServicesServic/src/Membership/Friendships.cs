using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommunityServer.Components;
using CommunityServer.WebServices.Forums;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;

namespace CommunityServer.WebServices.Services.Membership
{
	/// <summary>
	/// Static methods for creating web service methods involving Friendships.  The names of these methods should match the appropriate web service method
	/// </summary>
	public class Friendships
	{
		#region GetFriendship
		/// <summary>
		/// Returns a <see cref="FriendshipSerialized"/> object from a <see cref="Friendship"/> object.
		/// </summary>
		public static FriendshipSerialized GetFriendship(Friendship friend)
		{
			ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			FriendshipSerialized result = new FriendshipSerialized();
			result.Id = friend.FriendshipID;
			result.Endpoint = urls.UserFriendUrl(friend.FriendshipID);

			result.Requestor = UsersFactory.GetUserInfo(friend.RequestorID);
			result.Requestee = UsersFactory.GetUserInfo(friend.RequesteeID);

			result.FriendshipState = friend.FriendshipState;
			result.RequestMessage = friend.RequestMessage;

			result.CreatedDate = friend.CreatedDate;
			result.LastModifiedDate = friend.LastModifiedDate;

			return result;
		}

		/// <summary>
		/// Returns a <see cref="FriendshipSerialized"/> object when given a friendship Id.
		/// </summary>
		public static FriendshipSerialized GetFriendship(int id)
		{
			Friendship friend = Components.Friendships.GetFriendship(id);
			return GetFriendship(friend);
		}
		#endregion

		#region GetFriendships
		/// <summary>
		/// Returns a <see cref="FriendshipListSerialized"/> object that represents a <see cref="FriendshipCollection"/> matching <paramref name="user"/>'s query
		/// </summary>
		public static FriendshipListSerialized GetFriendships(User user, List<string> queryOptions)
		{
			FriendshipListSerialized result = new FriendshipListSerialized();

			FriendshipQuery query = new FriendshipQuery();
				
			FriendshipQuerySerialized friendshipQuery = new FriendshipQuerySerialized(queryOptions);
			if (friendshipQuery.State != null)
			{
				query.State = friendshipQuery.GetState();
			}

			if (friendshipQuery.Order != null)
			{
				query.SortOrder = friendshipQuery.GetSortOrder();
			}

			if (friendshipQuery.SortBy != null)
			{
				query.SortBy = friendshipQuery.GetSortBy();
			}

			query.RequesteeUserId = user.UserID;

			query.PageIndex = friendshipQuery.PageIndex;
			query.PageSize = friendshipQuery.PageSize;
			
			FriendshipCollection friends = Components.Friendships.GetFriendships(query);

			List<FriendshipSerialized> items = new List<FriendshipSerialized>();
			int pending = 0;
			foreach (Friendship friend in friends)
			{
				if (friend.FriendshipState == FriendshipState.Pending) pending++;
				items.Add(GetFriendship(friend));
			}

			result.TotalCount = friends.TotalCount;
			result.PageIndex = query.PageIndex;
			result.PageSize = query.PageSize;
			result.Pending = pending;
			result.Items = items.ToArray();

			return result;
		}
		#endregion
		
	}
}
