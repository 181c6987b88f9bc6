/*
 * Templated list of gallery groups. DataSource returns a list assigned by the page, or builds one
 * implicitly. The implicit build starts a Gallery group query, narrows it to the current group if
 * there is one, and applies QueryOverrides. It then runs either the overrides' own query
 * implementation or a filter over all media gallery groups. A pager on the overrides gets the page
 * index, size and total, and its page changes clear the implicit list so it is rebuilt. Each group
 * renders as a GroupData link to its home.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class GroupList : PreTemplatedListBase
	{
		private GroupQuery _queryOverrides;
		/// <summary>
		/// Defines query overrides from the default implicit query
		/// </summary>
		[Browsable(false), DefaultValue((String)null), Description("Overrides from the default implicit query"), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual GroupQuery QueryOverrides
		{
			get
			{ return _queryOverrides; }
			set
			{
				// Replacing the overrides removes the previous child control, so only one stays in
				// the control tree.
				if (_queryOverrides != null)
					this.Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					this.Controls.Add(_queryOverrides);
			}
		}

		/// <summary>
		/// Adds the <see cref="QueryOverrides"/> to the control
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				this.Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		private List<Group> _groups = null;

		public override object DataSource
		{
			get
			{
				// The list is built once and cached. Setting DataSource to null clears it, and the
				// next read rebuilds it.
				if ( _groups == null )
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
					CommunityServer.Components.GroupQuery groupQuery = new CommunityServer.Components.GroupQuery();
					groupQuery.ApplicationType = ApplicationType.Gallery;
					Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
					if ( group != null )
						groupQuery.GroupID = group.GroupID;

					// Overrides are applied after the implicit settings, so they act on a query
					// that already holds the Gallery type and the current group.
					if ( QueryOverrides != null )
						QueryOverrides.ApplyQueryOverrides(groupQuery);

					int totalRecords = 0;

					// A custom query implementation replaces the default lookup. Otherwise all
					// gallery groups are fetched and passed to Groups.Filter, which can set
					// totalRecords through its ref parameter.
					if ( QueryOverrides != null && QueryOverrides.HasQueryImplementation )
						_groups = QueryOverrides.QueryImplementation.GetQueryResults<Group>(groupQuery, out totalRecords);
					else
					{
						List<Group> groups = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroups(true, false, false);
						_groups = Groups.Filter(groups, groupQuery, ref totalRecords);
					}

					// The pager takes the page index and size from the query after the overrides
					// ran, and the total from whichever lookup ran.
					if ( QueryOverrides != null && QueryOverrides.Pager != null )
					{
						QueryOverrides.Pager.PageIndex = groupQuery.PageIndex;
						QueryOverrides.Pager.PageSize = groupQuery.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}
				}

				return _groups;
			}
			set
			{
				// An assigned list marks the source as explicit, so page changes no longer discard
				// it. Null switches back to the implicit query, and any other type throws
				// InvalidCastException.
				if ( value is List<Group> )
				{
					_groups = value as List<Group>;
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if ( value == null )
				{
					_groups = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					this.RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException(string.Format("DataSource must be a valid List<{0}> object", typeof(Group).Name));
			}
		}
		private bool _isImplicitDataSource = true;

		/// <summary>
		/// Sets the data source to null and requires databinding
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Nulling DataSource through its setter also restores the implicit mode before the
			// base flags the list for binding.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Only the implicit list is discarded on a page change; an assigned list is left
			// unchanged.
			if (_isImplicitDataSource)
				this.FlagForDataBinding();
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not Group objects render nothing.
			Group group = dataItemContainer.DataItem as Group;
			if ( group != null )
			{
				MediaGalleries.Controls.GroupData groupData = new MediaGalleries.Controls.GroupData();
				groupData.DataSource = group;
				groupData.Text = group.Name;
				groupData.LinkTo = GroupLinkTo.GroupHome;
				listItem.Controls.Add(groupData);
			}
		}
	}
}
