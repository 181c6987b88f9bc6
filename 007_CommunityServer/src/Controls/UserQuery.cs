/*
 * Holds user-search settings declared on a page in view state and copies them onto a user query
 * object. Each getter returns a fixed default when its setting is unset. ApplyQueryOverrides,
 * however, copies a value only when its view-state key exists, so unset settings leave the base
 * query's own defaults in place. Arbitrary attributes set through IAttributeAccessor are kept in a
 * name-value collection and copied into the query's extended parameters.
 */
using System;
using System.Web.UI;
using System.Collections.Specialized;

using CommunityServer.Components;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Controls
{
    public class UserQuery : QueryOverrideBase, IAttributeAccessor
    {
        public bool IncludeHiddenUsers {
                      get
                      {
                                object o = ViewState["IncludeHiddenUsers"];
                                // Unset means false; each property below follows the same pattern
                                // of a fixed default returned from the getter.
                                return o == null ? false : (bool) o;
                      }
                      set {ViewState["IncludeHiddenUsers"] = value;}
        }

        public DateTime JoinedDate
        {
            get
            {
                object o = ViewState["JoinedDate"];
                // DateTime.MinValue stands for unset here, and the matching comparer defaults to
                // Equal.
                return o == null ? DateTime.MinValue : (DateTime)o;
            }
            set { ViewState["JoinedDate"] = value; }
        }

        public QueryDateComparison JoinedDateComparer
        {
            get
            {
                object o = ViewState["JoinedDateComparer"];
                return o == null ? QueryDateComparison.Equal : (QueryDateComparison)o;
            }
            set { ViewState["JoinedDateComparer"] = value; }
        }

        public DateTime LastPostDate
        {
            get
            {
                object o = ViewState["LastPostDate"];
                return o == null ? DateTime.MinValue : (DateTime)o;
            }
            set { ViewState["LastPostDate"] = value; }
        }

        public QueryDateComparison LastPostDateComparer
        {
            get
            {
                object o = ViewState["LastPostDateComparer"];
                return o == null ? QueryDateComparison.Equal : (QueryDateComparison)o;
            }
            set { ViewState["LastPostDateComparer"] = value; }
        }

        public SortOrder SortOrder
        {
            get
            {
                object o = ViewState["SortOrder"];
                return o == null ? SortOrder.Ascending : (SortOrder)o;
            }
            set { ViewState["SortOrder"] = value; }
        }
        public string Role {
                      get
                      {
                                object o = ViewState["Role"];
                                return o == null ? string.Empty : (string) o;
                      }
                      set {ViewState["Role"] = value;}
        }
        public bool SearchEmail
        {
            get
            {
                object o = ViewState["SearchEmail"];
                // Email and user-name searching are both on unless a page turns them off.
                return o == null ? true : (bool)o;
            }
            set { ViewState["SearchEmail"] = value; }
        }
        public bool SearchUsername
        {
            get
            {
                object o = ViewState["SearchUsername"];
                return o == null ? true : (bool)o;
            }
            set { ViewState["SearchUsername"] = value; }
        }
        public string SearchText
        {
            get
            {
                object o = ViewState["SearchText"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["SearchText"] = value; }
        }
        public SortUsersBy SortBy {
                      get
                      {
                                object o = ViewState["SortBy"];
                                return o == null ? SortUsersBy.UserName : (SortUsersBy) o;
                      }
                      set {ViewState["SortBy"] = value;}
        }
        public UserAccountStatus AccountStatus {
                      get
                      {
                                object o = ViewState["AccountStatus"];
                                return o == null ? UserAccountStatus.Approved : (UserAccountStatus) o;
                      }
                      set {ViewState["AccountStatus"] = value;}
        }

	    public string Usernames
		{
			get
			{
				object o = ViewState["Usernames"];
				return o == null ? "" : (string)o;
			}
			set
			{
				// Null or empty stores an empty string and an empty array; otherwise the value is
				// split on commas without trimming, so "a,b" gives two names.
				if(string.IsNullOrEmpty(value))
				{
					ViewState["Usernames"] = "";
					_Usernames = new string[0];
				}
				else
				{
					ViewState["Usernames"] = value;
					_Usernames = value.Split(',');
				}
				
			}
		}

	    public UserQueryType QueryType
	    {
	        get
	        {
	            object o = ViewState["QueryType"];
	            return o == null ? UserQueryType.Default : (UserQueryType)o;
	        }
	        set { ViewState["QueryType"] = value; }
	    }
        public override void ApplyQueryOverrides(object baseQuery)
        {
            // Any object other than a Components.UserQuery is ignored without error.
            CommunityServer.Components.UserQuery query = baseQuery as CommunityServer.Components.UserQuery;
            if (query != null)
            {
                // Whether a setting is copied depends on its presence in view state, not on the
                // getter's value, so a setting explicitly set to its default is still copied.
                if (ViewState["IncludeHiddenUsers"] != null)
                    query.IncludeHiddenUsers = this.IncludeHiddenUsers;
                if (ViewState["JoinedDate"] != null)
                    query.JoinedDate = this.JoinedDate;
                if (ViewState["JoinedDateComparer"] != null)
                    query.JoinedDateComparer = this.JoinedDateComparer;
                if (ViewState["LastPostDate"] != null)
                    query.LastPostDate = this.LastPostDate;
                if (ViewState["LastPostDateComparer"] != null)
                    query.LastPostDateComparer = this.LastPostDateComparer;
                if (ViewState["SortOrder"] != null)
                    query.Order = this.SortOrder;
                // Paging values are copied only when HasPageIndex and HasPageSize report them as
                // set.
                if (HasPageIndex)
                    query.PageIndex = PageIndex;
                if (HasPageSize)
                    query.PageSize = PageSize;
                if (ViewState["Role"] != null)
                {
	                // The role name is resolved to an ID; a name that matches no role leaves
	                // RoleID unchanged.
	                Role role = Roles.GetRole(Role);
                    if (role != null)
                        query.RoleID = role.RoleID;
                }
                if (ViewState["SearchEmail"] != null)
                    query.SearchEmail = this.SearchEmail;
                if (ViewState["SearchText"] != null)
                    query.SearchText = this.SearchText;
                if (ViewState["SearchUsername"] != null)
                    query.SearchUsername = this.SearchUsername;
                if (ViewState["SortBy"] != null)
                    query.SortBy = this.SortBy;
                if (ViewState["AccountStatus"] != null)
                    query.Status = this.AccountStatus;
		        // Copies the array parsed by the Usernames setter, not the view-state string.
		        if (ViewState["Usernames"] != null)
			        query.Usernames = _Usernames;

                // Attributes are applied last, each one stored in ExtendedParameters under its own
                // key.
                foreach (string key in Attributes.Keys)
                {
                    query.ExtendedParameters[key] = Attributes[key];
                }
            }
        }

        protected NameValueCollection Attributes
        {
            get
            {
                // The collection is created on first access, so the property itself never returns
                // null.
                if (_attributes == null)
                    _attributes = new NameValueCollection();
                return _attributes;
            }
        }

        public string GetAttribute(string key)
		{
			// Returns null for a key that was never set.
			return Attributes[key];
		}

		public void SetAttribute(string key, string value)
		{
			// Setting an existing key again replaces its value.
			Attributes[key] = value;
		}
		/// <summary>
		/// Attributes are kept in a plain field, not in view state.
		/// </summary>
		private NameValueCollection _attributes;
	    private string[] _Usernames;
	}
}
