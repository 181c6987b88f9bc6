using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using System.Web;
using CommunityServer;

namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// Lists the metadata name/value pairs of the current post, with optional query overrides and
    /// pager.
    /// </summary>
    public class MediaGalleryPostMetadataList : PreTemplatedListBase
    {
        private MediaGalleryPostMetadataQuery _queryOverrides = null;
        private List<MediaGalleryPostMetadata> _metadata = null;
        private bool _isImplicitDataSource = true;

        #region Properties

        /// <summary>
        /// Overrides from the default implicit query.
        /// </summary>
        [Description("Overrides from the default implicit query"), PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false)]
        public virtual MediaGalleryPostMetadataQuery QueryOverrides
        {
            get { return this._queryOverrides; }
            set
            {
                // The old overrides control is swapped out of Controls so two never sit in the
                // tree.
                if (this._queryOverrides != null)
                    this.Controls.Remove(this._queryOverrides);

                this._queryOverrides = value;

                if (this._queryOverrides != null)
                    this.Controls.Add(this._queryOverrides);
            }
        }
        #endregion

        #region PreTemplatedListBase Overrides

        protected override void AddPropertyControls(bool dataBinding)
        {
            //Add these query overrides to the controls collection
            if (this.QueryOverrides != null)
                this.Controls.Add(this.QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        #endregion

        #region ListBase Overrides

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Built once and then cached; assigning null clears it so the next read queries
                // again.
                if (this._metadata == null)
                {
                    CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

                    //default to an implicit query
                    CommunityServer.MediaGalleries.Components.MediaGalleryPostMetadataQuery query = new CommunityServer.MediaGalleries.Components.MediaGalleryPostMetadataQuery();

                    //apply any query overrides from the QueryOverrides wrapper
                    if (this.QueryOverrides != null)
                        this.QueryOverrides.ApplyQueryOverrides(query);

                    int totalRecords = 0;
                    // A custom query implementation replaces the built-in metadata lookup.
                    if (this.QueryOverrides != null && this.QueryOverrides.HasQueryImplementation)
                        this._metadata = this.QueryOverrides.QueryImplementation.GetQueryResults<MediaGalleryPostMetadata>(query, out totalRecords);
                    else
                    {
                        MediaGalleryPost post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
                        // No current post gives an empty list, never null.
                        if (post != null)
                            this._metadata = MediaGalleryPostMetadatas.GetMediaGalleryPostMetadata(post, query, ref totalRecords);
                        else
                            this._metadata = new List<MediaGalleryPostMetadata>();
                    }

                    // The pager is synced to the query's paging and total after each fetch. Each
                    // rebuild adds another PageIndexChanged handler.
                    if (this.QueryOverrides != null && this.QueryOverrides.Pager != null)
                    {
                        this.QueryOverrides.Pager.PageIndex = query.PageIndex;
                        this.QueryOverrides.Pager.PageSize = query.PageSize;
                        this.QueryOverrides.Pager.TotalRecords = totalRecords;
                        this.QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(this.PageIndexChanged);
                        this.QueryOverrides.Pager.DataBind();
                    }
                }
                return this._metadata;
            }
            set
            {
                //if the datasource is an IList, no paging will be performed since it is probably an unpaged collection
                if (value is List<MediaGalleryPostMetadata>)
                {
                    this._metadata = value as List<MediaGalleryPostMetadata>;
                    this._isImplicitDataSource = false;
                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
                }
                //if value is null, assume that revert to implicit data source query
                else if (value == null)
                {
                    this._metadata = null;
                    this._isImplicitDataSource = true;
                    this.OnDataPropertyChanged();
                    this.RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<MediaGalleryPostMetadata> object");
            }
        }

        public override void FlagForDataBinding()
        {
            //Clear out the datasource because as soon as it goes into repeater mode
            //it will blow up because it assumes you've set a datalist.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Rebinds on page change only for implicit data; an assigned list is left as it is.
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            if (this._isImplicitDataSource)
                this.FlagForDataBinding();
        }

        /// <summary>
        /// Adds markup or controls to an item's ContentTemplateContainer
        /// </summary>
        /// <param name="listItem">The ListItem to apply changes</param>
        /// <param name="dataItemContainer">The current item to use as a reference for applying markup or controls</param>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            MediaGalleryPostMetadata data = dataItemContainer.DataItem as MediaGalleryPostMetadata;
            if (data != null)
            {
                MediaGalleryPostMetadataData postMetadata = new MediaGalleryPostMetadataData();
                postMetadata.DataSource = data;
                // Default item text reads "Name: Value", for example "Make: Canon".
                postMetadata.Text = data.Name + ": " + data.Value;
                listItem.Controls.Add(postMetadata);
            }
        }
        #endregion
    }
}
