/*
 * Renders a templated list of groups, each item as a GroupData control labeled with the group's
 * name. Unless a list is assigned, reading DataSource builds a GroupQuery from the current context
 * and group, lets QueryOverrides adjust it, collects and filters the groups, and caches the
 * result. A pager named by the overrides is given the page settings and total, and its page change
 * clears the cache so the next bind runs the query again.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using HtmlControl = System.Web.UI.HtmlControls.HtmlControl;

namespace CommunityServer.Controls
{
	public class GroupList : PreTemplatedListBase
	{
		#region Query Properties
		private GroupQuery _queryOverrides = null;
		/// <summary>
		/// The query override object sets the properties of the GroupQuery object for this specific instance
		/// 
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual GroupQuery QueryOverrides
		{
			get { return _queryOverrides; }
			// The previous overrides control is removed from the child collection before the new
			// one is stored, so a replaced query control does not stay attached.
			set
			{
				if (_queryOverrides != null)
					this.Controls.Remove(_queryOverrides);

				_queryOverrides = value;

				if (_queryOverrides != null)
					this.Controls.Add(_queryOverrides);
			}
		}

		#endregion

		#region Child Control Methods

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				this.Controls.Add(QueryOverrides);
			
			base.AddPropertyControls(dataBinding);
		}

		#endregion

		#region Data Source Methods

		/// <summary>
		/// Cached list returned by DataSource; null makes the next read rebuild it.
		/// </summary>
		private List<Group> _groups = null;
		/// <summary>
		/// True while the list comes from the implicit query; only then does a page change discard
		/// the cache.
		/// </summary>
		private bool _isImplicitDataSource = true;

		public override object DataSource
		{
			get
			{
				if (_groups == null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

					CommunityServer.Components.GroupQuery query = new CommunityServer.Components.GroupQuery();

					query.ApplicationType = csContext.ApplicationType;

					// A current group replaces the context's application type, so the query
					// targets that group's own application.
					Group group = CSControlUtility.Instance().GetCurrentGroup(this);
					if (group != null)
					{
						query.GroupID = group.GroupID;
						query.ApplicationType = group.ApplicationType;
					}

					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					List<Group> groups = null;
					// For a specific application type, that application's group list is used
					// directly; for CommunityGlobal, lists from every registered application are
					// concatenated, skipping applications that are not ILegacyApplication or
					// return null.
					if(query.ApplicationType != ApplicationType.CommunityGlobal)
						groups = ((ILegacyApplication)ApplicationSet.Applications[query.ApplicationType]).Groups();
					else
					{
						groups = new List<Group>();
						List<Group> tempGroups;
						foreach(CSApplicationData data in ApplicationSet.Applications)
						{
							tempGroups = (data as ILegacyApplication)?.Groups();
							if(tempGroups != null)
							{
								foreach(Group tempGroup in tempGroups)
								{
									groups.Add(tempGroup);
								}
							}
						}
					}

					int totalRecords = 0;
					// Filter reports a total count through totalRecords, which is handed to the
					// pager below.
					_groups = Groups.Filter(groups, query, ref totalRecords);

					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}

				return _groups;
			}
			set
			{
				// An assigned List<Group> is kept as an explicit source that page changes will not
				// discard; null returns to the implicit query; any other type throws.
				if (value is List<Group>)
				{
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
		/// Assigning null clears the cache and restores the implicit query before the base marks
		/// the control for binding.
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Clear cached value that will be reset on next request/bind
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				// Clear cached value that will be reset on next request/bind
				FlagForDataBinding();
			}
		}

		#endregion

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Group group = dataItemContainer.DataItem as Group;
			if (group != null)
			{
				GroupData groupData = new GroupData();
				groupData.DataSource = group;
				
				groupData.Text = group.Name;

				listItem.Controls.Add(groupData);
			}
		}
	}
}
