using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
// using Valbeto.Common.NetUtilities; (no assembly holds this namespace; nothing of it is used here)

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Summary description for GroupList.
	/// </summary>
	public class GroupList : PreTemplatedListBase
	{
		private bool _isImplicitDataSource = true;
		private GroupQuery _queryOverrides = null;
		private List<Group> _groups = null;

		/// <summary>
		/// Gets or sets the Query Overrides to use when data is bound implicitly.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Overrides from the default implicit query")]
		public virtual GroupQuery QueryOverrides
		{
			get { return _queryOverrides; }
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
		/// Converted designer tags into real Controls
		/// </summary>
		/// <param name="dataBinding">
		/// Whether the data is being bound
		/// </param>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls (dataBinding);
		}

		/// <summary>
		/// The data source for the control. Set to null to activate implicit binding mode. Set to an <see cref="IEnumerable"/> of <see cref="CommunityServer.Components.Group"/> to use explicit binding mode.
		/// If the list control will itself as the page.
		/// </summary>
		public override object DataSource
		{
			get 
			{
				//Implicitly Provide DataSource
				if(_groups == null)
				{
					CSContext cync = ForumControlUtility.Instance().GetCurrentCSContext(Page);
					CommunityServer.Components.GroupQuery query = new CommunityServer.Components.GroupQuery();
					// No application type is set by default, so groups are not narrowed by
					// application unless an override sets it.
					query.ApplicationType = ApplicationType.None;
					
					Group group = ForumControlUtility.Instance().GetCurrentGroup(this); 
					if (group != null)
						query.GroupID = group.GroupID;

					
					//apply any overrides
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					int totalRecords = 0;
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						// A custom query implementation replaces the built-in group filtering.
						_groups = QueryOverrides.QueryImplementation.GetQueryResults<Group>(query, out totalRecords);
					}
					else
					{
						List<Group> groupList = ForumGroups.GetForumGroups(true, false, false);
						// Filtering and paging happen in memory over every forum group, and
						// totalRecords comes back through ref.
						_groups = Groups.Filter(groupList, query, ref totalRecords);
					}

					//Configure the Pager
					if(QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						// The handler is attached each time a query runs, so a pager kept across
						// rebinds can hold more than one subscription.
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				return _groups; 
			}
			set
			{
                if (value is List<Group>)
				{
					// An explicit list switches off implicit mode, so pager events no longer
					// trigger a requery.
					_groups = value as List<Group>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true; 
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_groups = null;
					_isImplicitDataSource = true;
					RequiresDataBinding = true; 
					OnDataPropertyChanged();
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Group> object");
			}
		}

		/// <summary>
		///  Flags the control for data binding
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Clearing the source forces the next DataSource read to rebuild the implicit query.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Handles PageIndexChanged event raised by the pager
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Binds a custom list item of the default type to the ForumGroup data
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Group group = dataItemContainer.DataItem as Group;
			
			if (group != null)
			{
				GroupData ctl = new GroupData();
				ctl.DataSource = group;
				ctl.Text = group.Name;
				ctl.LinkTo = GroupLinkTo.GroupHome;
				
				listItem.Controls.Add(ctl);
			}
		}
	}
}
