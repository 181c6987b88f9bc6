/*
 * Control that keeps section membership query settings in ViewState and copies them onto a
 * CommunityServer.Components.SectionMembershipQuery. The property getters return defaults when
 * unset, but ApplyQueryOverrides checks the raw ViewState keys. A query is therefore changed only
 * by values that were set explicitly. A section or user ID takes precedence over the matching
 * application key or user name.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class SectionMembershipQuery : QueryOverrideBase
    {
        /// <summary>
        /// Returns -1 when unset; setting it, even to -1, makes it override the query.
        /// </summary>
        public int SectionID
        {
            get
            {
                object sectionID = ViewState["SectionID"];
                if (sectionID != null)
                    return (int)sectionID;
                else
                    return -1;
            }
            set { ViewState["SectionID"] = value; }
        }

        public string SectionApplicationKey
        {
            get { return ((string)ViewState["SectionApplicationKey"] ?? string.Empty); }
            set { ViewState["SectionApplicationKey"] = value; }
        }

        public int UserID
        {
            get
            {
                object userID = ViewState["UserID"];
                if (userID != null)
                    return (int)userID;
                else
                    return -1;
            }
            set { ViewState["UserID"] = value; }
        }

        public string UserName
        {
            get { return ((string)ViewState["UserName"] ?? string.Empty); }
            set { ViewState["UserName"] = value; }
        }

        public SectionMembershipType MembershipType
        {
            // Getter defaults (All, Ascending, JoinDate) are never copied to the query; only
            // explicitly set values are.
            get { return (SectionMembershipType)(ViewState["MembershipType"] ?? SectionMembershipType.All); }
            set { ViewState["MembershipType"] = value; }
        }

        public SortOrder SortOrder
        {
            get { return (SortOrder)(ViewState["SortOrder"] ?? SortOrder.Ascending); }
            set { ViewState["SortOrder"] = value; }
        }

        public SectionMembershipSortBy SortBy
        {
            get { return (SectionMembershipSortBy)(ViewState["SortBy"] ?? SectionMembershipSortBy.JoinDate); }
            set { ViewState["SortBy"] = value; }
        }

        public SectionMembershipQueryType QueryType
        {
            get
            {
                object queryType = ViewState["QueryType"];
                if (queryType != null)
                    return (SectionMembershipQueryType)queryType;
                else
                    return SectionMembershipQueryType.SectionMembers;
            }
            set { ViewState["QueryType"] = value; }
        }

        /// <summary>
        /// A query of any other type is left untouched without error.
        /// </summary>
        public override void ApplyQueryOverrides(object baseQuery)
        {
            CommunityServer.Components.SectionMembershipQuery query = baseQuery as CommunityServer.Components.SectionMembershipQuery;
            if (query != null)
            {
                // Check for a section id
                if (ViewState["SectionID"] != null)
                    query.SectionID = this.SectionID;
                else if (ViewState["SectionApplicationKey"] != null)
                {
                    Section section = Sections.GetSection(this.SectionApplicationKey, ApplicationType.Unknown);
                    if (section != null)
                        query.SectionID = section.SectionID;
                }

                // Check for user id
                if (this.ViewState["UserID"] != null)
                    query.UserID = this.UserID;
                else if (this.ViewState["UserName"] != null)
                {
                    User user = Users.FindUserByUsername(this.UserName);
                    if (user != null)
                        query.UserID = user.UserID;
                }

                // Check for the membership type
                if (ViewState["MembershipType"] != null)
                    query.MembershipType = this.MembershipType;

                // Check for the sort by
                if (ViewState["SortBy"] != null)
                    query.SortBy = this.SortBy;

                // Check for the sort order
                if (ViewState["SortOrder"] != null)
                    query.SortOrder = this.SortOrder;

                // Check for paging
                if (HasPageIndex)
                    query.PageIndex = PageIndex;
                if (HasPageSize)
                    query.PageSize = PageSize;
            }
        }

    }
}
