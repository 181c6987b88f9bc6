/*
 * Stores hub thread filter settings in ViewState and copies them onto a query object when
 * ApplyQueryOverrides is called. Each getter returns a fallback such as -1, false or
 * DateTime.MinValue when its key was never set, but those fallbacks never reach the query:
 * ApplyQueryOverrides copies a setting only if its ViewState key holds a value, so unset settings
 * leave the query's own values in place. FilterByPostIDs and Tags keep their raw comma-separated
 * text in ViewState, while their setters also parse that text into private arrays, and those
 * arrays are what get copied. ThreadQuery settings are applied first, then SortBy for a
 * HubThreadQuery, and finally the SectionQuery base overrides.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

#endregion

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Exposes all the parameters in a <see cref="CommunityServer.Components.ThreadQuery" /> or 
    /// <see cref="CommunityServer.Hubs.Components.HubQuery" /> that can overridden in a
    /// <see cref="CommunityServer.Controls.PanelComponent" /> via configuration.
    /// </summary>
    [ControlResourceDescription("PS_CONTROLDESC_HUB_HUBPAGEQUERY")]
    public class HubPageQuery : CommunityServer.Controls.SectionQuery
    {
        /// <summary>
        /// Parsed form of FilterByPostIDs, filled only by its setter; ApplyQueryOverrides copies
        /// this array instead of parsing the string again.
        /// </summary>
        private int[] _filterByPostIDs;
        /// <summary>
        /// Parsed form of Tags, filled only by its setter and copied as-is onto the query's Tags.
        /// </summary>
        private string[] _tags;

        /// <summary>
        /// Gets or sets the category ID to filter by
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_CATEGORYID")]
        public int CategoryID
        {
            get
            {
                // A ViewState key that was never set reads back as null, which is how an unset
                // value differs from an explicit -1.
                object obj = ViewState["CategoryID"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["CategoryID"] = value; }
        }

        /// <summary>
        /// Gets or ses the date filter
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("00:00:00")]
        public DateTime DateFilter
        {
            get
            {
                object obj = ViewState["DateFilter"];
                if (obj != null)
                {
                    return (DateTime) obj;
                }

                // DateTime.MinValue is the unset value; it is only a return value and is never
                // copied onto a query unless the key was set.
                return DateTime.MinValue;
            }
            set { ViewState["DateFilter"] = value; }
        }

        /// <summary>
        /// Gets or sets whether or not get Logically Or tags filter
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("False"),
         ControlResourceDescription("QUERY_PROP_LOGICALLYORTAGS")]
        public bool LogicallyOrTags
        {
            get
            {
                object obj = ViewState["LogicallyOrTags"];
                if (obj != null)
                {
                    return (bool) obj;
                }

                return false;
            }
            set { ViewState["LogicallyOrTags"] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum spam filter beingapplied
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_MAXIMUMSPAMSCORE")]
        public int MaximumSpamScore
        {
            get
            {
                object obj = ViewState["MaximumSpamScore"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["MaximumSpamScore"] = value; }
        }

        /// <summary>
        /// Gets or sets the minimum spam filter beingapplied
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_MINIMUMSPAMSCORE")]
        public int MinimumSpamScore
        {
            get
            {
                object obj = ViewState["MinimumSpamScore"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["MinimumSpamScore"] = value; }
        }

        /// <summary>
        /// Gets or sets the post IDs to filter by
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue(""),
         ControlResourceDescription("QUERY_PROP_FILTERBYPOSTIDS")]
        public string FilterByPostIDs
        {
            get { return ((string) ViewState["FilterByPostIDs"]) ?? string.Empty; }
            set
            {
                ViewState["FilterByPostIDs"] = value;

                // Example: "12,40" becomes {12, 40}. int.Parse accepts spaces around a number, but
                // a non-numeric entry or an empty segment such as the one from "12," throws
                // FormatException after the text is already stored in ViewState and before the
                // array is replaced.
                if (!String.IsNullOrEmpty(value))
                {
                    List<int> idList = new List<int>();
                    foreach (string ID in value.Split(','))
                    {
                        idList.Add(int.Parse(ID));
                    }

                    this._filterByPostIDs = idList.ToArray();
                }
                else
                {
                    // An empty string gives an empty array rather than null, and since "" is a
                    // non-null ViewState value, the override still passes this empty array to
                    // MultiplePostIDs.
                    this._filterByPostIDs = new int[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter parent id
        /// </summary>
        [Category("FilterParentID"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_PARENTID")]
        public int ParentID
        {
            get
            {
                object obj = ViewState["ParentID"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["ParentID"] = value; }
        }

        /// <summary>
        /// Gets or sets the post ID filter
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_POSTID")]
        public int PostID
        {
            get
            {
                object obj = ViewState["PostID"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["PostID"] = value; }
        }

        /// <summary>
        /// Gets or sets the post media filter
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("0"),
         ControlResourceDescription("QUERY_PROP_POSTMEDIA")]
        public PostMediaType PostMedia
        {
            // When unset, the getter returns the enum value whose number is 0.
            get { return (PostMediaType) (ViewState["PostMedia"] ?? (PostMediaType) 0); }
            set { ViewState["PostMedia"] = value; }
        }

        /// <summary>
        /// Gets or sets the name filter for the post
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue(""),
         ControlResourceDescription("QUERY_PROP_POSTNAME")]
        public string PostName
        {
            get { return (string) ViewState["PostName"] ?? string.Empty; }
            set { ViewState["PostName"] = value; }
        }

        /// <summary>
        /// Gets or sets the post status filter
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_POSTSTATUS")]
        public PostStatus PostStatus
        {
            // When unset, the getter returns PostStatus cast from -1, which matches the
            // DefaultValue attribute above.
            get { return (PostStatus) (ViewState["PostStatus"] ?? (PostStatus) (-1)); }
            set { ViewState["PostStatus"] = value; }
        }

        /// <summary>
        /// Gets or sets the Tags to filter by
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue(""),
         ControlResourceDescription("QUERY_PROP_TAGS")]
        public string Tags
        {
            get { return ((string) ViewState["Tags"]) ?? string.Empty; }
            set
            {
                ViewState["Tags"] = value;

                if (!String.IsNullOrEmpty(value))
                {
                    // Split keeps spaces and empty entries exactly as typed: "news, hubs" yields
                    // "news" and " hubs" with a leading space, and "a,,b" yields three entries,
                    // the middle one empty.
                    this._tags = value.Split(',');
                }
                else
                {
                    this._tags = new string[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not to filter by uncategorized posts
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("False"),
         ControlResourceDescription("QUERY_PROP_UNCATEGORIZEDONLY")]
        public bool UncategorizedOnly
        {
            get
            {
                object obj = ViewState["UncategorizedOnly"];
                if (obj != null)
                {
                    return (bool) obj;
                }

                return false;
            }
            set { ViewState["UncategorizedOnly"] = value; }
        }

        /// <summary>
        /// Gets or sets whether or not to include categories in the results
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("False"),
         ControlResourceDescription("QUERY_PROP_INCLUDECATEGORIES")]
        public bool IncludeCategories
        {
            get
            {
                object obj = ViewState["IncludeCategories"];
                if(obj != null)
                {
                    return (bool) obj;
                }

                return false;
            }
            set { ViewState["IncludeCategories"] = value; }
        }

        /// <summary>
        /// Gets or sets the user id to filter by
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("-1"),
         ControlResourceDescription("QUERY_PROP_USERID")]
        public int UserID
        {
            get
            {
                object obj = ViewState["UserID"];
                if (obj != null)
                {
                    return (int) obj;
                }

                return -1;
            }
            set { ViewState["UserID"] = value; }
        }

        /// <summary>
        /// Gets or sets the sortBy specified, default is last activity
        /// </summary>
        [Category("Hub"), Themeable(true), DefaultValue("LastActivity"),
         ControlResourceDescription("QUERY_PROP_SORTBY")]
        public HubPageSortBy SortBy
        {
            // An unset value reads as LastActivity, but that default is copied onto a
            // HubThreadQuery only if SortBy was set explicitly.
            get { return (HubPageSortBy) (ViewState["SortBy"] ?? HubPageSortBy.LastActivity); }
            set { ViewState["SortBy"] = value; }
        }

        /// <summary>
        /// Applies query overrides onto the query passed in if they have been specified in Control Designer.
        /// </summary>
        /// <param name="query">Must be ThreadQuery</param>
        public override void ApplyQueryOverrides(object query)
        {
            // The as-cast yields null for any other type or a null argument, so this whole block
            // is skipped and nothing on the object changes.
            ThreadQuery standardThreadQuery = query as ThreadQuery;
            if (standardThreadQuery != null)
            {
                // This checks the raw ViewState entry rather than the property. Testing the getter
                // would turn an unset value into -1 and overwrite the query's own CategoryID.
                if (ViewState["CategoryID"] != null)
                {
                    standardThreadQuery.CategoryID = this.CategoryID;
                }
                if (ViewState["DateFilter"] != null)
                {
                    standardThreadQuery.DateFilter = this.DateFilter;
                }
                if (ViewState["LogicallyOrTags"] != null)
                {
                    standardThreadQuery.LogicallyOrTags = this.LogicallyOrTags;
                }
                if (ViewState["MaximumSpamScore"] != null)
                {
                    standardThreadQuery.MaximumSpamScore = this.MaximumSpamScore;
                }
                if (ViewState["MinimumSpamScore"] != null)
                {
                    standardThreadQuery.MinimumSpamScore = this.MinimumSpamScore;
                }
                if (ViewState["FilterByPostIDs"] != null)
                {
                    // The array built by the FilterByPostIDs setter is passed here, not the string
                    // stored in ViewState.
                    standardThreadQuery.MultiplePostIDs = this._filterByPostIDs;
                }
                if (ViewState["ParentID"] != null)
                {
                    standardThreadQuery.ParentID = this.ParentID;
                }
                if (ViewState["PostID"] != null)
                {
                    standardThreadQuery.PostID = this.PostID;
                }
                if (ViewState["PostMedia"] != null)
                {
                    standardThreadQuery.PostMedia = this.PostMedia;
                }
                if (ViewState["PostName"] != null)
                {
                    standardThreadQuery.PostName = this.PostName;
                }
                if (ViewState["PostStatus"] != null)
                {
                    standardThreadQuery.PostStatus = this.PostStatus;
                }
                if (ViewState["Tags"] != null)
                {
                    // As with post IDs, the tag array from the setter is assigned as split, with
                    // no trimming.
                    standardThreadQuery.Tags = this._tags;
                }
                if (ViewState["UncategorizedOnly"] != null)
                {
                    standardThreadQuery.UncategorizedOnly = this.UncategorizedOnly;
                }
                if (ViewState["UserID"] != null)
                {
                    standardThreadQuery.UserID = this.UserID;
                }
                if(ViewState["IncludeCategories"] != null)
                {
                    standardThreadQuery.IncludeCategories = this.IncludeCategories;
                }
            }

            // This cast is independent of the ThreadQuery one above, so an object that is both
            // types gets the ThreadQuery settings and then SortBy.
            HubThreadQuery hubThreadQuery = query as HubThreadQuery;
            if (hubThreadQuery != null)
            {
                if (ViewState["SortBy"] != null)
                {
                    hubThreadQuery.SortBy = this.SortBy;
                }
            }

            // Runs after the hub-specific copies and gets the same object whatever its type, so
            // the SectionQuery base applies its own overrides last.
            base.ApplyQueryOverrides(query);
        }
    }
}
