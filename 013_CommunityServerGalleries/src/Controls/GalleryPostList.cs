/*
 * Templated list of published image posts. DataSource lazily builds a GalleryThreadQuery from the
 * current gallery (section, category, rows times columns, the gallery's sort) or, outside a
 * gallery, from the current group with the configured aggregate count, then adds tags and any
 * QueryOverrides before fetching through GalleryPosts.GetPictures. After the fetch it passes page,
 * size and total to the overrides' pager and subscribes to its page changes; a change clears the
 * cached posts so the next read runs the query again. A list assigned from outside is kept and is
 * not replaced when paging.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
 
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Summary description for GalleryPostList.
    /// </summary>
    public class GalleryPostList : PreTemplatedListBase
    {
        /// <summary>
        /// Kept as a child in Controls as well, so its ViewState-held settings stay part of the
        /// control tree.
        /// </summary>
        private GalleryPostQuery _queryOverrides;
        /// <summary>
        /// True while posts come from the built-in query; false once a list is assigned, which
        /// stops page changes from discarding that list.
        /// </summary>
        private bool _isImplicitDataSource = true;
        private List<GalleryPost> _galleryPosts;


        /// <summary>
        /// The amount of items to show per row.
        /// </summary>
        /// <value>The items per row.</value>
        public override int ItemsPerRow
        {
            get
            {
                
                // An explicit Columns value wins; otherwise the current gallery's column count is
                // used.
                if(ViewState["Columns"] != null)
                    return (int)ViewState["Columns"];
                
                //maybe no columns passed in, look for the current gallery.
                Gallery gallery = GalleryControlUtility.Instance().GetCurrentGallery(this);

                if (gallery != null)
                {
                    return gallery.PictureListingColumns;
                }
                // -1 means no column count is known; DataSource treats anything not positive as
                // missing and falls back to the gallery's own columns.
                return -1;
            }
            set
            {
                ViewState["Columns"] = value;
            }
        }

        /// <summary>
        /// Overrides from the default implicit query
        /// </summary>
        [DefaultValue(null)]
        [Description("Overrides from the default implicit query")]
        [PersistenceModeAttribute(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public virtual GalleryPostQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                // The previous override is removed before the swap so two override controls never
                // sit in Controls at once.
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;
                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
        }


       

        public override object DataSource
        {
            get
            {
                //lazy load the posts  
                if (_galleryPosts == null)
                {
                    CSContext cs = GalleryControlUtility.Instance().GetCurrentCSContext(Page);
                   
                    GalleryThreadQuery q = new GalleryThreadQuery();

                    Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);

                    if (g != null)
                    {
                        q.SectionID = g.SectionID;

                        //check for category querystring
                        PostCategory pc = GalleryControlUtility.Instance().GetCurrentPostCategory(this);

                        if (pc != null)
                        {
                            q.CategoryID = pc.CategoryID;
                        }

                        //set the appropriate number of images on the page
                        if (ItemsPerRow > 0)
                        {
                            // For example, 4 items per row and 3 PictureListingRows give a page
                            // size of 12.
                            q.PageSize = this.ItemsPerRow * g.PictureListingRows;
                        }
                        else
                        {
                            // Without a stored Columns value ItemsPerRow reads this same gallery's
                            // column count, so this branch mostly runs when Columns was set to
                            // zero or less.
                            q.PageSize = g.PictureListingColumns * g.PictureListingRows;
                        }
                        q.SortBy = g.ThreadSortBy;
                        
                        q.SortOrder = g.ThreadSortOrder;
                    }
                    else
                    {
                        Group gr = GalleryControlUtility.Instance().GetCurrentGroup(this);
                        
                        if(gr != null)
                        {
                            q.GroupID = gr.GroupID;
                        }
                        
                        // Outside a gallery, the group narrows the posts if one is in context, and
                        // the page size comes from configuration rather than rows and columns.
                        q.PageSize = GalleryConfiguration.Instance().AggregatePostCount;
                    }

                    // The query always starts at the first page; only the overrides, through their
                    // pager, move it.
                    q.PageIndex = 0;
                    q.IncludeCategories = true;

                    q.ApplicationPostType = GalleryPostType.Image;

                    q.PublishedFilter = GalleryPostPublishedFilter.Published;

                    string[] qs_Tags = GalleryControlUtility.Instance().GetCurrentTags(this);
                    if (qs_Tags != null)
                    {
                        q.Tags = qs_Tags;
                    }

                    // Overrides run last, so they take precedence over everything set above, tags
                    // and page size included.
                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(q);


                    // The last argument is true exactly when no gallery section was set, that is,
                    // in the group or site-wide case.
                    ThreadSet posts = GalleryPosts.GetPictures(q, true, q.SectionID <= 0  );
                    _galleryPosts = new List<GalleryPost>();
                    foreach (GalleryPost p in posts.Threads)
                    {
                        _galleryPosts.Add(p);
                    }

                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = q.PageIndex;
                        QueryOverrides.Pager.PageSize = q.PageSize;
                        QueryOverrides.Pager.TotalRecords = posts.TotalRecords;
                        // Page changes come back to PageIndexChanged, which clears the cache so
                        // the next read fetches the new page.
                        QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;

                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _galleryPosts;
            }
            set
            {
                // Only a List<GalleryPost> is accepted; any other non-null value throws.
                if (value is List<GalleryPost>)
                {
                    _galleryPosts = value as List<GalleryPost>;
                    _isImplicitDataSource = false;

                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Assigning null returns to implicit mode; the next read of DataSource reruns
                    // the query.
                    _galleryPosts = null;
                    _isImplicitDataSource = true;

                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid List<GalleryPost> object");
                }
            }
        }

        /// <summary>
        /// On the CreateControlHierarchy, adds all sub controls to the viewstate.
        /// </summary>
        /// <param name="dataBinding"></param>
        protected override void AddPropertyControls(bool dataBinding)
        {
            // The override is added back as a child before the base adds its own controls, keeping
            // its settings in the tree.
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        /// <summary>
        /// Flags for data binding.
        /// </summary>
        public override void FlagForDataBinding()
        {
            //if we flag for databinding, force the re-retreival of the data.
            DataSource = null;
            // The cache is cleared first so that rebinding reads DataSource anew and the query
            // runs again.
            base.FlagForDataBinding();
        }

        #region IInlineEditable
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            GalleryPost gp = dataItemContainer.DataItem as GalleryPost;
            if (gp != null)
            {
                // Default item content is a GalleryPostData showing the subject and linking to the
                // image; items that are not GalleryPost get none.
                GalleryPostData gpd = new GalleryPostData();

                gpd.DataSource = gp;
                gpd.Text = gp.Subject;
                gpd.LinkTo = GalleryPostLinkTo.Image;

                listItem.Controls.Add(gpd);
            }
        }
        #endregion

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Only the built-in query is reset; a caller-assigned list stays as given.
            if (_isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }
    }
}
