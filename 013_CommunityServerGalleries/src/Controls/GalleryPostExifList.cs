/*
 * Lists the EXIF tags of the current gallery post as a templated list. With no explicit data
 * source, DataSource reads the post from the page and queries the tags named by the gallery's
 * DisplayExifProperties. It applies any QueryOverrides and feeds the paging numbers back to the
 * override's pager. The result is cached in _exifProperties. Setting DataSource to a tag list
 * switches to explicit mode, null switches back to implicit mode, and page changes trigger
 * rebinding only in implicit mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;

using CommunityServer.Galleries.Components;

using Valbeto.CommunityServer.MetadataExtractor;
using Tag = Valbeto.CommunityServer.MetadataExtractor.Tag;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryPostExifList : PreTemplatedListBase
    {
        /// <summary>
        /// True while the tags come from the current post. False once a caller sets an explicit tag
        /// list.
        /// </summary>
        private bool _isImplicitDataSource = true;

        private GalleryPostExifQuery _queryOverrides;

        /// <summary>
        /// Cached tag list. Null means the tags are not yet loaded, or none could be loaded for the
        /// post.
        /// </summary>
        private List<Tag> _exifProperties = null;

        [Description("Overrides from the default implicit query")]
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual GalleryPostExifQuery QueryOverrides
        {
            // Keeps the override control in the control tree. The previous control is removed
            // before the new one is added, so replacing it never leaves two.
            set
            {
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
            get
            {
                return _queryOverrides;
            }
        }

        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        public override object DataSource
        {
            get
            {
                if (_exifProperties == null)
                {
                    CommunityServer.Components.CSContext csContext = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
                    GalleryPost post = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
                    // Tags are fetched only for a post with EXIF enabled. Otherwise any pager is
                    // reset to zero records and the list stays null, so the lookup is attempted
                    // again on the next read.
                    if (post != null && post.EnableExif)
                    {
                        ExifQuery query = new ExifQuery();
                        query.PropertyNames = post.Gallery.DisplayExifProperties;

                        if (QueryOverrides != null)
                            QueryOverrides.ApplyQueryOverrides(query);

                        int totalRecords = 0;
                        _exifProperties = post.GetExifTags(query, ref totalRecords);

                        // The pager takes index and size from the query after the overrides are
                        // applied, and the total from GetExifTags. It subscribes to page changes
                        // so that a new page rebinds.
                        if (QueryOverrides != null && QueryOverrides.Pager != null)
                        {
                            QueryOverrides.Pager.PageIndex = query.PageIndex;
                            QueryOverrides.Pager.PageSize = query.PageSize;
                            QueryOverrides.Pager.TotalRecords = totalRecords;
                            QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
                            QueryOverrides.Pager.DataBind();
                        }
                    }
                    else if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.TotalRecords = 0;
                        QueryOverrides.Pager.DataBind();
                    }
                    
                }

                return _exifProperties;
            }
            set
            {
                // Anything other than a List<Tag> or null is rejected with InvalidCastException.
                if (value is List<Tag>)
                {
                    _exifProperties = value as List<Tag>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _exifProperties = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<Tag> object");
            }
        }

        public override void FlagForDataBinding()
        {
            base.DataSource = null;
            base.FlagForDataBinding();
        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // An explicit list belongs to the caller, so paging does not reload it.
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }


        protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            Tag dataProperty = dataItemContainer.DataItem as Tag;
            if (dataProperty != null)
            {
                GalleryPostExifData content = new GalleryPostExifData();
                content.DataSource = dataProperty;
                // Each tag renders as its name, a colon and a space, then its description. Data
                // items that are not Tag objects add nothing.
                content.Text = dataProperty.GetTagName() + ": " + dataProperty.GetDescription();
                listItem.Controls.Add(content);
            }
        }
    }
}
