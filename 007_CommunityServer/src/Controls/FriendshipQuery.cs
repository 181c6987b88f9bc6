using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
	// FriendshipQueryType: built from Enums.cs (the fuller copy, with AllStatuses/Approved/Pending).

	/// <summary>
	/// Overrides a friendship query's values with those set on this control. Missing user ids are
	/// filled in from the query type.
	/// </summary>
	public class FriendshipQuery : QueryOverrideBase
	{
		/// <summary>
		/// The sort order.
		/// </summary>
		public SortOrder SortOrder
		{
			get
			{
				object o = ViewState["SortOrder"];

				if (o != null)
				{
					return (SortOrder)o;
				}

				// A ViewState entry is only present when set explicitly, and ApplyQueryOverrides
				// copies only present values to the query.
				return default(SortOrder);
			}
			set { ViewState["SortOrder"] = value; }
		}

		/// <summary>
		/// Gets or sets which user we are looking for friendship invites
		/// TO
		/// </summary>
		public int RequesteeUserId
		{
			get
			{
				object o = ViewState["RequesteeUserId"];

				if (o != null)
				{
					return (int)o;
				}

				return 0;
			}
			set { ViewState["RequesteeUserId"] = value; }
		}


		/// <summary>
		/// Gets or sets which user we are looking for friendship invites
		/// FROM
		/// </summary>
		public int RequestorUserId
		{
			get
			{
				object o = ViewState["RequestorUserId"];

				if (o != null)
				{
					return (int)o;
				}

				return 0;
			}
			set { ViewState["RequestorUserId"] = value; }
		}

		/// <summary>
		/// The value of the <see cref="CommunityServer.Components.FriendshipRequest" /> fields to sort by for the <see cref="CommunityServer.Components.FriendshipRequestCollection" /> results.
		/// </summary>
		public FriendsSortBy SortBy
		{
			get
			{
				object o = ViewState["SortBy"];

				if (o != null)
				{
					return (FriendsSortBy)o;
				}

				return default(FriendsSortBy);
			}
			set { ViewState["SortBy"] = value; }
		}

		public FriendshipQueryType QueryType
		{
			get
			{
                object o = ViewState["UserQueryType"];

				if (o != null)
				{
					return (FriendshipQueryType)o;
				}

				return FriendshipQueryType.AllStatusesForCurrentUser;
			}
			set { ViewState["UserQueryType"] = value; }
		}


		/// <summary>
		/// Applies the properties found within this control to the query.baseQuery that is mirrored.
		/// </summary>
		/// <param name="baseQuery"></param>
		/// <remarks>Only properties - not a combination of</remarks>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.FriendshipQuery query = baseQuery as CommunityServer.Components.FriendshipQuery;

			if (query != null)
			{
				User currentUser = CSControlUtility.Instance().GetCurrentUser(this);
				User accessingUser = CSControlUtility.Instance().GetCurrentCSContext(Page).User;

				// set all of the defaults that have not been overridden
				switch (QueryType)
				{
					case FriendshipQueryType.AllStatusesForAccessingUser:
						// The "AccessingUser" types default to the signed-in user, who becomes the
						// requestor, or the requestee for PendingToAccessingUser. An id set
						// explicitly always wins.
						if (ViewState["RequestorUserId"] == null)
						{
							RequestorUserId = accessingUser.UserID;
						}

						break;
					case FriendshipQueryType.ApprovedForAccessingUser:
						if (ViewState["RequestorUserId"] == null)
						{
							RequestorUserId = accessingUser.UserID;
						}

						break;
					case FriendshipQueryType.PendingFromAccessingUser:
						if (ViewState["RequestorUserId"] == null)
						{
							RequestorUserId = accessingUser.UserID;
						}

						break;
					case FriendshipQueryType.PendingToAccessingUser:
						if (ViewState["RequesteeUserId"] == null)
						{
							RequesteeUserId = accessingUser.UserID;
						}

						break;
					case FriendshipQueryType.AllStatusesForCurrentUser:
					case FriendshipQueryType.ApprovedForCurrentUser:
					case FriendshipQueryType.PendingFromCurrentUser:

						// The "CurrentUser" types default the requestee to the user the page
						// shows. If no such user exists, nothing is set and the query keeps its
						// own value.
						if (ViewState["RequesteeUserId"] == null && currentUser != null)
						{
							RequesteeUserId = currentUser.UserID;
						}

						break;
					case FriendshipQueryType.PendingToCurrentUser:

						// PendingToCurrentUser gets the same requestee default as the other
						// CurrentUser types.
						if (ViewState["RequesteeUserId"] == null && currentUser != null)
						{
							RequesteeUserId = currentUser.UserID;
						}

						break;
					default:
						break;
				}


				// override what was found on lesser controls
				if (ViewState["SortOrder"] != null)
				{
					query.SortOrder = SortOrder;
				}

				if (HasPageIndex)
				{
					query.PageIndex = PageIndex;
				}

				if (HasPageSize)
				{
					query.PageSize = PageSize;
				}

				if (ViewState["SortBy"] != null)
				{
					query.SortBy = SortBy;
				}

				// Defaults filled in above are written to ViewState through the setters, so these
				// checks apply them as well.
				if (ViewState["RequestorUserId"] != null)
				{
					query.RequestorUserId = RequestorUserId;
				}

				if (ViewState["RequesteeUserId"] != null)
				{
					query.RequesteeUserId = RequesteeUserId;
				}
			}
		}
	}
}
