/*
 * Lists the ratings for the current forum thread or post, showing each as the rater's display name
 * and value. DataSource builds an implicit query from page context and lets an optional
 * QueryOverrides child adjust it. It then either runs the override's own query implementation or
 * fetches and filters the ratings itself, and caches the result. When the overrides carry a pager,
 * the pager is filled with paging figures, and a page change rebinds only an implicit source.
 * Assigning a List of Rating makes the source explicit.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls {
    [Themeable(true)]
    public class RatingList : PreTemplatedListBase
    {
        /// <summary>
        /// True while ratings come from the implicit context query, and false once a list is
        /// assigned through DataSource.
        /// </summary>
        private bool _isImplicitDataSource = true;

        /// <summary>
        /// A <see cref="RatingQuery"/> object that can be used to explicitly control the query used to retrieve data.
        /// </summary>
        private CommunityServer.Controls.RatingQuery _queryOverrides = null;
        /// <summary>
        /// A <see cref="RatingQuery"/> object that can be used to explicitly control the query used to retrieve data.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false), Description("Overrides from the default implicit query"), DefaultValue(null)]
        public virtual CommunityServer.Controls.RatingQuery QueryOverrides
        {
            get { return _queryOverrides; }
            set
            {
                // The previous overrides control is removed from the child controls before the new
                // one is added, so only the current one stays in the tree.
                if (_queryOverrides != null)
                {
                    Controls.Remove(_queryOverrides);
                }
                _queryOverrides = value;
                if (_queryOverrides != null)
                {
                    Controls.Add(_queryOverrides);
                }
            }
        }

        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
            {
                //Make sure the QueryOverrides are added to the tree as a property of the control
                Controls.Add(QueryOverrides);
            }
            base.AddPropertyControls(dataBinding);
        }

        private List<CommunityServer.Components.Rating> _ratings = null;
        public override object DataSource
        {
            get
            {
                if (_ratings == null)
                {
                    CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);
                    CommunityServer.Components.RatingQuery overrides = new CommunityServer.Components.RatingQuery();

                    // The query starts by rating the thread as an item. For example, in thread 42,
                    // when viewing forum post 57 with the site rating type set to Post, ItemID
                    // ends as 57 with RatingType.Post, because the post check runs second and
                    // overwrites the thread values.
                    int currentThreadId = ForumControlUtility.Instance().GetCurrentThreadID(this);
                    if (currentThreadId > 0)
                    {
                        overrides.ItemID = currentThreadId;
                        overrides.RatingType = RatingType.Item;
                    }

                    Post currentPost = ForumControlUtility.Instance().GetCurrentPost(this);
                    if (currentPost != null && currentPost.ApplicationType == ApplicationType.Forum && csContext.SiteSettings.SectionRatingType == SectionRatingType.Post)
                    {
                        overrides.ItemID = currentPost.PostID;
                        overrides.RatingType = RatingType.Post;
                    }

                    // Overrides are applied after the context values, so the settings they carry
                    // take precedence.
                    if (QueryOverrides != null)
                    {
                        QueryOverrides.ApplyQueryOverrides(overrides);
                    }

                    int totalRecords = 0;
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _ratings = QueryOverrides.QueryImplementation.GetQueryResults<CommunityServer.Components.Rating>(overrides, out totalRecords);
                    }
                    else
                    {
                        List<CommunityServer.Components.Rating> data;
                        // With no ItemID above -1 there is nothing to look up, so an empty list
                        // goes through Filter, which still sets totalRecords.
                        if (overrides.ItemID > -1)
                        {
                            data = CommunityServer.Components.Ratings.GetRatings(overrides.RatingType, overrides.ItemID);
                        }
                        else
                        {
                            data = new List<CommunityServer.Components.Rating>();
                        }

                        _ratings = CommunityServer.Components.Ratings.Filter(data,overrides,out totalRecords);
                    }

                    // The pager receives the page index and size as they stand after the
                    // overrides, plus the total count, and is bound here. Its handler is attached
                    // each time the ratings are built.
                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = overrides.PageIndex;
                        QueryOverrides.Pager.PageSize = overrides.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }
                return _ratings;
            }
            set
            {
                // An explicit list turns off the context query. Null restores the context query
                // and clears the cache so the next read rebuilds it. Any other type throws.
                if (value is List<CommunityServer.Components.Rating>)
                {
                    _ratings = (List<CommunityServer.Components.Rating>)value;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _ratings = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<Rating> object");
                }
            }
        }

        public override void FlagForDataBinding()
        {
            // Clears the data source held by the base class before requesting a rebind.
            base.DataSource = null;
            base.FlagForDataBinding();
        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Page changes rebind only an implicit source, and an assigned list is left unchanged.
            if (_isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }

        
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not Rating objects render nothing. The text reads like "DisplayName -
            // 4" for a rating value of 4.
            CommunityServer.Components.Rating rate = dataItemContainer.DataItem as CommunityServer.Components.Rating;
            if (rate != null)
            {
                RatingData ratingCtl = new RatingData();
                ratingCtl.DataSource = rate;
                ratingCtl.Text = rate.User.DisplayName + " - " + rate.Value.ToString();
                listItem.Controls.Add(ratingCtl);
            }
        }

    }
}
