/*
 * Declares page query overrides in markup and keeps each value in view state. ApplyQueryOverrides
 * copies onto a Components.PageQuery only the values that were explicitly set, so unset properties
 * leave the base query's defaults in place. The getter defaults shown here, such as -1 IDs,
 * published only and all types, apply only when the control itself is read.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	#region PageQuery

	public class PageQuery : QueryOverrideBase
	{
		public int WikiID
		{
			get
			{
				object o = this.ViewState["WikiID"];
				return (o == null) ? -1 : (int)o;
			}
			set { this.ViewState["WikiID"] = value; }
		}

		public string WikiApplicationKey
		{
			get { return (string)this.ViewState["WikiApplicationKey"] ?? string.Empty; }
			set { this.ViewState["WikiApplicationKey"] = value; }
		}

        public bool PublishedOnly
		{
			get
			{
                object o = this.ViewState["PublishedOnly"];
				return (o == null) ? true : (bool)o;
			}
            set { this.ViewState["PublishedOnly"] = value; }
		}

		public int AuthorUserID
		{
			get
			{
				object o = this.ViewState["AuthorUserID"];
				return (o == null) ? -1 : (int)o;
			}
			set { this.ViewState["AuthorUserID"] = value; }
		}

		public string[] TagsToFilterBy
		{
			get
			{
				string[] f = (string[])this.ViewState["TagsToFilterBy"];
				return f == null ? null : f;
			}
			set { this.ViewState["TagsToFilterBy"] = value; }
		}

        public bool LogicallyOrTags
        {
            // An unset value reads as false.
            get { return (bool?)this.ViewState["LogicallyOrTags"] ?? false; }
            set { this.ViewState["LogicallyOrTags"] = value; }
        }

		public PageQueryType QueryType
		{
			get
			{
				object o = this.ViewState["QueryType"];
				return (o == null) ? PageQueryType.All : (PageQueryType)o;
			}
			set { this.ViewState["QueryType"] = value; }
		}

		public override void ApplyQueryOverrides(Object baseQuery)
		{
			Components.PageQuery q = baseQuery as Components.PageQuery;
			if (q != null)
			{
				// An explicit WikiID wins over WikiApplicationKey; a key that matches no wiki
				// leaves the base WikiID unchanged.
				if (this.ViewState["WikiID"] != null)
				{
					q.WikiID = WikiID;
				}
				else if (this.ViewState["WikiApplicationKey"] != null)
				{
					Components.Wiki w = Components.Wikis.GetWiki(WikiApplicationKey);
					if (w != null) { q.WikiID = w.ID; }
				}

                if (this.ViewState["QueryType"] != null)
                {
                    q.QueryType = QueryType;
                }

				if (this.ViewState["PublishedOnly"] != null)
				{
                    q.PublishedOnly = PublishedOnly;
				}

				if (this.ViewState["AuthorUserID"] != null)
				{
					q.AuthorUserID = AuthorUserID;
				}

				if (this.ViewState["TagsToFilterBy"] != null)
				{
					q.Tags = TagsToFilterBy;
				}

                if (this.ViewState["LogicallyOrTags"] != null)
                {
                    q.LogicallyOrTags = LogicallyOrTags;
                }

				// Page index and size come from QueryOverrideBase and are copied only when set
				// there.
				if (HasPageIndex)
					q.PageIndex = PageIndex;
				if (HasPageSize)
					q.PageSize = PageSize;
			}
		}
	}

	#endregion
}
