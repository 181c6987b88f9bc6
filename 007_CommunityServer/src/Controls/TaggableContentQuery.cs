/*
 * Carries tag-filter and paging settings and copies them onto a component tag query. Tags come
 * from the current context unless they are set, either as an array or as a comma-separated string.
 * ApplyQueryOverrides then writes them onto the query.
 */
using CommunityServer.Components;
using System.Collections.Generic;

namespace CommunityServer.Controls
{
    public class TaggableContentQuery : QueryOverrideBase
    {
        private string[] _filterTags;

        public virtual string[] FilterTags
        {
            get
            {
                if (_filterTags == null)
                {
                    // A null lookup result becomes an empty array, so the getter never returns
                    // null. Assigning null makes the next read look the tags up again.
                    string[] tags = CSControlUtility.Instance().GetCurrentTags(this);
                    if (tags != null)
                        _filterTags = tags;
                    else
                        _filterTags = new string[] { };
                }

                return _filterTags;
            }
            set { _filterTags = value; }
        }

        public string FilterByTags
        {
            get { return string.Join(",", FilterTags); }
            set
            {
                List<string> cleanTags = new List<string>();
                // Entries are trimmed and blank ones dropped, so " a, ,b," becomes ["a","b"].
                foreach (string tag in value.Split(','))
                {
                    if (Globals.IsNullorEmpty(tag.Trim()))
                        continue;
                    cleanTags.Add(tag.Trim());
                }
                FilterTags = cleanTags.ToArray();
            }
        }

        public bool LogicallyOrTags
        {
            get { return (bool)(ViewState["LogicallyOrTags"] ?? false); }
            set { ViewState["LogicallyOrTags"] = value; }
        }

        public override void ApplyQueryOverrides(object query)
        {
            CommunityServer.Components.TaggableContentQuery q = query as CommunityServer.Components.TaggableContentQuery;
            if (q != null)
            {
                if (HasPageIndex)
                    q.PageIndex = PageIndex;
                if (HasPageSize)
                    q.PageSize = PageSize;
                // LogicallyOrTags is copied only when it was set explicitly; otherwise the query
                // keeps its own default. The tags are copied every time.
                if (ViewState["LogicallyOrTags"] != null)
                    q.LogicallyOrTags = LogicallyOrTags;
                q.FilterTags = FilterTags;
            }
        }

    }
}
