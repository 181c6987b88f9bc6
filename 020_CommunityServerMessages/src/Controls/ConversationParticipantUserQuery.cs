/*
 * Carries sort, paging and free-form attribute overrides, keeping them in ViewState or an
 * attribute collection, and copies them onto a UserQuery for the participant list. Through
 * IAttributeAccessor, extra markup attributes end up in Attributes and then become the query's
 * ExtendedParameters.
 */
using System.Collections.Specialized;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Messages.Controls
{
    public class ConversationParticipantUserQuery : QueryOverrideBase, IAttributeAccessor
    {
        public SortOrder SortOrder
        {
			get
			{
				if(ViewState["SortOrder"] != null)
					return (SortOrder) ViewState["SortOrder"];

				return SortOrder.Ascending;
			}
			set
			{
				ViewState["SortOrder"] = value;
			}
		}

        public SortUsersBy SortBy
        {
			get
			{
				if(ViewState["SortBy"] != null)
					return (SortUsersBy) ViewState["SortBy"];

                return SortUsersBy.Username;
			}
			set
			{
				ViewState["SortBy"] = value;
			}
		}

        public override void ApplyQueryOverrides(object baseQuery)
        {
            CommunityServer.Components.UserQuery query = baseQuery as CommunityServer.Components.UserQuery;

			if (query != null)
			{
				// Only values that were explicitly set are copied, so the getters' defaults
				// (Ascending, Username) never replace the query's own settings; an argument that
				// is not a UserQuery is ignored.
				if (ViewState["SortOrder"] != null)
					query.Order = this.SortOrder;

				if (HasPageIndex)
                    query.PageIndex = this.PageIndex;

				if (HasPageSize)
                    query.PageSize = this.PageSize;

				if (ViewState["SortBy"] != null)
					query.SortBy = this.SortBy;

				// Each stored attribute overwrites any extended parameter with the same name.
				foreach (string key in this.Attributes.Keys)
					query.ExtendedParameters[key] = this.Attributes[key];
			}
        }

        public string GetAttribute(string key)
        {
            return Attributes[key];
        }

        public void SetAttribute(string key, string value)
        {
            Attributes[key] = value;
        }

        private NameValueCollection _attributes;
        protected NameValueCollection Attributes
        {
            get
            {
                // Created on first use, so an unused query control holds no collection.
                if (_attributes == null)
                    _attributes = new NameValueCollection();

                return _attributes;
            }
        }
    }
}
