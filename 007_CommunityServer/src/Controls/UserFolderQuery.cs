/*
 * Holds folder query settings in view state and copies them onto a user folder query object,
 * overriding only the settings that were set explicitly. QueryType chooses whose folders are
 * queried: an explicit user, the current user from the control context, or the accessing user from
 * the request context.
 */
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class UserFolderQuery : QueryOverrideBase
	{
		public SortOrder SortOrder
		{
			get
			{
				object sortOrderState = this.ViewState["SortOrder"];
                if (sortOrderState != null)
                    return (SortOrder)sortOrderState;
                else
                    return CommunityServer.Components.SortOrder.Ascending;
			}
			set{this.ViewState["SortOrder"] = value;}
		}

		public string FolderPath
		{
			get
			{
				return (this.ViewState["FolderPath"] as string) ?? string.Empty;
			}
			set
			{
				this.ViewState["FolderPath"] = value;
			}
		}

		public int UserID
		{
			get
			{
				// -1 means no user is set; the UserName getter treats any negative ID as no user.
				return (ViewState["UserID"] as int?) ?? -1;
			}
			set
			{
				this.ViewState["UserID"] = value;
			}
		}

		public string UserName
		{
			get
			{
				if (this.UserID < 0)
				{
					return string.Empty;
				}

				// The user is looked up again on every read.
				return Users.GetUser(this.UserID, false).Username;
			}
			set
			{
				// A null or empty name resets UserID to -1; any other name is looked up to get its
				// ID.
				this.UserID = string.IsNullOrEmpty(value) ? -1 : Users.GetUser(value).UserID;
			}
		}

		public UserFolderSortBy SortBy
		{
			get
			{
				object sortByState = this.ViewState["SortBy"];
                if (sortByState != null)
                    return (UserFolderSortBy)sortByState;
                else
                    return UserFolderSortBy.PublishedOn;
			}
			set{this.ViewState["SortBy"] = value;}
		}

		public UserFolderQueryType QueryType
		{
			get
			{
				object queryTypeState = this.ViewState["QueryType"];
                if (queryTypeState != null)
                    return (UserFolderQueryType)queryTypeState;

                return UserFolderQueryType.CurrentUserFolders;
			}
			set{this.ViewState["QueryType"] = value;}
		}

		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.UserFolderQuery query = baseQuery as CommunityServer.Components.UserFolderQuery;
			// A query of any other type is left unchanged.
			if(query == null)
				return;

			// The checks read raw view state rather than the getters, so defaults such as
			// Ascending are never written to the query; only values that were set explicitly
			// override it.
			if (this.ViewState["SortOrder"] != null)
				query.SortOrder = this.SortOrder;

			if (this.HasPageIndex)
				query.PageIndex = this.PageIndex;

			if (this.HasPageSize)
				query.PageSize = this.PageSize;

			if (this.ViewState["SortBy"] != null)
				query.SortBy = this.SortBy;

			if(this.ViewState["FolderPath"] != null)
				query.FolderPath = this.FolderPath;

			// QueryType defaults to CurrentUserFolders when unset.
			switch (this.QueryType)
			{
				case UserFolderQueryType.CustomUserFolders:
					// For custom folders, UserID is applied only when set explicitly; otherwise
					// the query keeps its own user.
					if (this.ViewState["UserID"] != null)
					{
						query.UserID = this.UserID;
					}
					break;
				case UserFolderQueryType.CurrentUserFolders:
				{
					User currentUser = CSControlUtility.Instance().GetCurrentUser(this);
					// If no current user is found, the query's UserID is left unchanged.
					if (currentUser != null)
					{
						query.UserID = currentUser.UserID;
					}
				}
					break;
				case UserFolderQueryType.AccessingUserFolders:
					query.UserID = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.UserID;
					break;
			}
		}
	}
}
