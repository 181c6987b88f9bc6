/*
 * Templated list of groups in the group hub. The DataSource getter builds a group query limited to
 * the hub application, and to children of the current group when there is one. It then lets a
 * QueryOverrides control adjust the query, fetches and filters the groups and syncs the pager. The
 * result stays cached until FlagForDataBinding or a null assignment clears it, and pager page
 * changes re-query only while the list is implicit.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using System.ComponentModel;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using System.Web.UI;

namespace CommunityServer.Hubs.Controls
{
    public class GroupList : PreTemplatedListBase
    {
        private GroupQuery _queryOverrides = null;
        private List<Group> _groups = null;
        /// <summary>
        /// Becomes false once a caller supplies its own list, which stops pager changes from
        /// discarding it.
        /// </summary>
        private bool _isImplicitDataSource = true;

        /// <summary>
        /// Overrides from the default implicit query
        /// </summary>
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty)]
			[Description("Overrides from the default implicit query")]
        [Browsable(false)]
        public virtual GroupQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                // The overrides control is kept in the child collection, so swapping it removes
                // the previous one first.
                if (_queryOverrides != null)
                    this.Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    this.Controls.Add(_queryOverrides);
            }
        }


        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
                this.Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        public override object DataSource
        {
            get
            {
                if (_groups == null)
                {
                    CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                    CommunityServer.Components.GroupQuery query = new CommunityServer.Components.GroupQuery();
                    query.ApplicationType = ApplicationType.GroupHub;

                    Group parentGroup = HubControlUtility.Instance().GetCurrentGroup(this);
                    // Without a current group, the parent ID keeps the query's default.
                    if (parentGroup != null)
                    {
                        query.ParentGroupID = parentGroup.GroupID;
                    }

					if (this.QueryOverrides != null)
						this.QueryOverrides.ApplyQueryOverrides(query);

					int totalRecords = 0;
					// A custom query implementation replaces the default fetch entirely and
					// reports totalRecords itself.
					if (this.QueryOverrides != null
						&& this.QueryOverrides.HasQueryImplementation)
                    {
						_groups = QueryOverrides.QueryImplementation.GetQueryResults<Group>(query, out totalRecords);
                    }
					else
					{
                        // Otherwise all hub groups are loaded and narrowed by the query, which
                        // also sets totalRecords for the pager.
                        List<Group> groups = HubGroups.GetHubGroups(true, false, false);
						_groups = Groups.Filter(groups, query, ref totalRecords);
					}

					if (this.QueryOverrides != null
						&& this.QueryOverrides.Pager != null)
					{
						// The pager takes the query's page index and size as they stand after
						// overrides, plus the total count, then rebinds.
						this.QueryOverrides.Pager.PageIndex = query.PageIndex;
						this.QueryOverrides.Pager.PageSize = query.PageSize;
						this.QueryOverrides.Pager.TotalRecords = totalRecords;
						this.QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(this.PageIndexChanged);
						this.QueryOverrides.Pager.DataBind();
                    }
                }
                return _groups;
            }
            set
            {
				// A List<Group> is used as given. Null reverts to the implicit query and empties
				// the cache. Any other value throws.
				if (value is List<Group>)
				{
					_groups = value as List<Group>;
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					this.OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_groups = null;
					_isImplicitDataSource = true;
					this.OnDataPropertyChanged();
					this.RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Group> object");
            }
        }



        public override void FlagForDataBinding()
        {
            // Clearing the source first makes the next read run the query again.
            DataSource = null;
            base.FlagForDataBinding();
        }


        /// <summary>
        /// Re-call databind when the pager's index changes
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // called when the pager changes page (ie. "next page")
			if (_isImplicitDataSource)
			{
				this.FlagForDataBinding();
			}
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Each group defaults to a GroupData labeled with its name; non-Group items add
            // nothing.
            Group group = dataItemContainer.DataItem as Group;
            if (group != null)
            {
                GroupData text = new GroupData();
                text.DataSource = group;
                text.Text = group.Name;

                listItem.Controls.Add(text);
            }
        }
    }
}
