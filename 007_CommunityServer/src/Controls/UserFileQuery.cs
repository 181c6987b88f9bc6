/*
 * Holds optional overrides for a user-file query in view state and copies them onto the
 * components-layer UserFileQuery passed to ApplyQueryOverrides. Each setting is applied only when
 * its own view state entry was set, so unset properties leave the base query's values alone
 * instead of forcing the getters' defaults. The user filter depends on QueryType: a stored UserID,
 * the user resolved for this control, or the user of the page's current context.
 */
#region Using Directives

using CommunityServer.Components;

#endregion

namespace CommunityServer.Controls
{
    public class UserFileQuery : QueryOverrideBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        /// <value>The sort direction.</value>
        public SortOrder SortOrder
        {
            get
            {
                object val = ViewState["SortOrder"];
                if (val != null)
                    return (SortOrder)val;
                // Default for reads only; ApplyQueryOverrides checks the raw view state entry, so
                // this default is never pushed onto the query.
                return SortOrder.Descending;
            }
            set
            {
                ViewState["SortOrder"] = value;
            }
        }

        public string ContentType
        {
            get { return (string)ViewState["ContentType"] ?? string.Empty; }
            set { ViewState["ContentType"] = value; }
        }

        public string FileName
        {
            get { return (string)ViewState["FileName"] ?? string.Empty; }
            set { ViewState["FileName"] = value; }
        }

        public string FolderPath
        {
            get { return (string)ViewState["FolderPath"] ?? string.Empty; }
            set { ViewState["FolderPath"] = value; }
        }

        /// <summary>
        /// -1 marks "no user", and UserName treats any negative value as empty.
        /// </summary>
        public int UserID
        {
            get { return (int)(ViewState["UserID"] ?? -1); }
            set { ViewState["UserID"] = value; }
        }

        public string UserName
        {
            get
            {
                if (UserID < 0)
                    return string.Empty;
                // The user is looked up again on every read; nothing is cached.
                return Users.GetUser(UserID, false).Username;
            }
            // A null or empty name resets the filter to -1. Otherwise the name is resolved to an
            // ID once, and only that ID is kept in view state.
            set { UserID = string.IsNullOrEmpty(value)? -1: Users.GetUser(value).UserID; }
        }

        /// <summary>
        /// Gets or sets the sort by.
        /// </summary>
        /// <value>The sort by.</value>
        public UserFileSortBy SortBy
        {
            get
            {
                object val = ViewState["SortBy"];
                if (val != null)
                    return (UserFileSortBy)val;
                return UserFileSortBy.Default;
            }
            set
            {
                ViewState["SortBy"] = value;
            }
        }

        public UserFileQueryType QueryType
        {
            get
            {
                var val = ViewState["QueryType"];
                // When unset, the query targets the user resolved for this control.
                return val != null ? (UserFileQueryType)val : UserFileQueryType.CurrentUserFiles;
            }
            set { ViewState["QueryType"] = value; }
        }

        #endregion

        #region Overridden Methods

        public override void ApplyQueryOverrides(object baseQuery)
        {
            // Any other query type makes the cast yield null, and then no override is applied.
            CommunityServer.Components.UserFileQuery query = baseQuery as CommunityServer.Components.UserFileQuery;

            if (query != null)
            {
                // Testing the raw entry separates "explicitly set" from "defaulted". For example,
                // an unset SortOrder keeps the base query's order rather than forcing Descending.
                if (ViewState["SortOrder"] != null)
                    query.SortOrder = SortOrder;

                if (HasPageIndex)
                    query.PageIndex = PageIndex;

                if (HasPageSize)
                    query.PageSize = PageSize;

                if (ViewState["SortBy"] != null)
                    query.SortBy = SortBy;

                if (ViewState["ContentType"] != null)
                    query.ContentType = ContentType;

                if (ViewState["FileName"] != null)
                    query.FileName = FileName;

                if (ViewState["FolderPath"] != null)
                    query.FolderPath = FolderPath;

                switch (QueryType)
                {
                    case UserFileQueryType.CustomUserFiles:
                        // A custom query without a stored UserID keeps the base query's user.
                        if (ViewState["UserID"] != null)
                            query.UserID = UserID;
                        break;
                    case UserFileQueryType.CurrentUserFiles:
                        User user = CSControlUtility.Instance().GetCurrentUser(this);
                        // If no user is resolved for the control, the base query's user stays
                        // unchanged.
                        if (user != null)
                            query.UserID = user.UserID;
                        break;
                    case UserFileQueryType.AccessingUserFiles:
                        // Takes the user from the page's current request context rather than from
                        // the control hierarchy.
                        query.UserID = CSControlUtility.Instance().GetCurrentCSContext(Page).User.UserID;
                        break;
                }
            }
        }

        #endregion
    }
}
