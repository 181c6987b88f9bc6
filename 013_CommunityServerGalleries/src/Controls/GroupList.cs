/*
 * Lists gallery groups. DataSource lazily builds a Components.GroupQuery for the gallery
 * application, narrows it to the current group when one is in context, and lets QueryOverrides
 * adjust it. The groups come from Galleries.GetGalleryGroups and are then passed through
 * Groups.Filter with the query, which also reports a record count. That count, with the query's
 * page and size, is handed to the overrides' pager, whose page changes clear the cache so the next
 * read queries again. A list assigned from outside is kept and is not replaced when paging.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
 
using CommunityServer.Components;
using CommunityServer.Controls;
using Group = CommunityServer.Components.Group;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Control for listing groups.
    /// </summary>
    public class GroupList : PreTemplatedListBase
    {
        /// <summary>
        /// This is the Controls.GroupQuery override control, distinct from the
        /// Components.GroupQuery it modifies.
        /// </summary>
        private CommunityServer.Controls.GroupQuery _queryOverrides;
        private bool _isImplicitDataSource = true;
        private List<Group> _groups;

        /// <summary>
        /// Overrides from the default query
        /// </summary>
        [DefaultValue(null)]
        [Description("Overrides from the default implicit query")]
        [PersistenceModeAttribute(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public virtual CommunityServer.Controls.GroupQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;
                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
        }

        /// <summary>
        /// On the CreateControlHierarchy, adds all sub controls to the viewstate.
        /// </summary>
        /// <param name="dataBinding"></param>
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
                if (_groups == null)
                {
                    GalleryControlUtility.Instance().GetCurrentCSContext(Page);

                    // Fully qualified because two GroupQuery types are in scope.
                    CommunityServer.Components.GroupQuery groupQuery = new CommunityServer.Components.GroupQuery();
                    groupQuery.ApplicationType = ApplicationType.Gallery;

                    Group g = GalleryControlUtility.Instance().GetCurrentGroup(this);
                    if (g != null)
                    {
                        groupQuery.GroupID = g.GroupID;
                    }

                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(groupQuery);

                    //Galleries that the user can see
                    List<Group> unfilteredGroups = CommunityServer.Galleries.Galleries.GetGalleryGroups(true, false, false);

                    // Filled by Groups.Filter through ref and then given to the pager as its
                    // total.
                    int totalRecords = 0;

                    // The query is applied to the list already loaded, and the result becomes the
                    // cached data.
                    _groups = CommunityServer.Components.Groups.Filter(unfilteredGroups, groupQuery, ref totalRecords);

                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // The pager reads page and size from the query after overrides, so it
                        // matches what was requested.
                        QueryOverrides.Pager.PageIndex = groupQuery.PageIndex;
                        QueryOverrides.Pager.PageSize = groupQuery.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;
                        // Page changes come back to PageIndexChanged, which clears the cache for
                        // the next read.
                        QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
                        QueryOverrides.Pager.DataBind();
                    }
                }

                return _groups;
            }
            set
            {
                // Only a List<Group> is accepted; any other non-null value throws.
                if (value is List<Group>)
                {
                    _groups = value as List<Group>;
                    // An assigned list is owned by the caller, so paging will not replace it.
                    _isImplicitDataSource = false;

                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Null returns to implicit mode; the next read rebuilds and filters the query.
                    _groups = null;
                    _isImplicitDataSource = true;

                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid List<Group> object");
                }
            }
        }

        /// <summary>
        /// Flags for data binding.
        /// </summary>
        public override void FlagForDataBinding()
        {
            //if we flag for databinding, force the re-retreival of the data.
            DataSource = null;
            // Runs after DataSource is cleared so rebinding sees an empty cache and reloads.
            base.FlagForDataBinding();

        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Only the built-in query is reset; a caller-assigned list stays as given.
            if (_isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }

        #region IInlineEditable

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not a Group get no default content; others get a GroupData showing
            // the group name.
            var group = dataItemContainer.DataItem as Group;
            if (group != null)
            {
                var c = new GroupData();
                c.DataSource = group;
                c.Text = group.Name;

                listItem.Controls.Add(c);
            }
        }

        #endregion
    }
}
