using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// ListControl for rendering a list of user online
	/// </summary>
	public class UserOnlineList : PreTemplatedListBase
	{
		/// <summary>
		/// Binds the list and hides it when who is online is disabled
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			// Hide if who is online is disabled
			if(	!CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.EnableWhoIsOnline )
			{
				AutomatedVisible = false;
			}
		}

		#region Properties

		/// <summary>
		/// Overrides from the default implicit query
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), Description("Overrides from the default implicit query")]
		public virtual UserOnlineQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if(_queryOverrides != null)
				{
					Controls.Remove(_queryOverrides);
				}

				_queryOverrides = value;

				if(_queryOverrides != null)
				{
					Controls.Add(_queryOverrides);
				}
			}
		}
		private UserOnlineQuery _queryOverrides;

		/// <summary>
		/// Adds the query controls collection for inner properties
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if(QueryOverrides != null)
			{
				Controls.Add(QueryOverrides);
			}

			base.AddPropertyControls(dataBinding);
		}
		#endregion

		

		#region DataBinding Methods
		// DataBinding Members
		private List<UserOnline> _users = null;
		private bool _isImplicitDataSource = true;
		
		/// <summary>
		/// The UserOnline objects to bind to
		/// </summary>
		public override object DataSource
		{
			// On first read runs the query with any overrides applied and caches the result until
			// DataSource is cleared; a custom query implementation replaces the default
			// UsersOnline query.
			get
			{
				if(_users == null)
				{
					// Query database using passed in query overrides
					CommunityServer.Components.UserOnlineQuery query = new CommunityServer.Components.UserOnlineQuery();
					if(QueryOverrides != null) { QueryOverrides.ApplyQueryOverrides(query); }

					// get the query results
					int totalRecords;
					if(QueryOverrides != null && QueryOverrides.HasQueryImplementation)
						_users = QueryOverrides.QueryImplementation.GetQueryResults<UserOnline>(query, out totalRecords);
					else
					{
						UserOnlineSet users = UsersOnline.Query(query);
						_users = users.UsersOnline;
						totalRecords = users.TotalRecords;
					}

					// integrate any pager controls
					if(QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}

				return _users;
			}
			set
			{
				// An explicit list stops implicit requerying on page changes; assigning null
				// clears the cache so the next read queries again.
				if(value is List<UserOnline> )
				{
					_users = value as List<UserOnline>;
					_isImplicitDataSource = false;

					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_users = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<UserOnline> object");
				}
			}
		}

		/// <summary>
		/// Called to clear out an accessed DataSource and flag the control for rebinding
		/// </summary>
		public override void FlagForDataBinding()
		{
			DataSource = null; // clear out any implicit data source
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Called when the page index changes on any pager attached to this control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// get a new result set
			if(_isImplicitDataSource)
				FlagForDataBinding();
		}

		/// <summary>
		/// Populates the default content of the given list item
		/// </summary>
		/// <remarks>Overrides must accept that Control and IDataItemContainer may be null</remarks>
		/// <param name="listItem"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// The remarks allow a null container, but this line would throw on one.
			UserOnline userOnline = dataItemContainer.DataItem as UserOnline;

			// Databind User
			if (userOnline != null)
			{
				UserOnlineData userOnlineData = new UserOnlineData();
				userOnlineData.DataSource = userOnline;
				userOnlineData.Text = userOnline.User.Username;
				userOnlineData.LinkTo = UserOnlineLinkTo.Profile;
				listItem.Controls.Add(userOnlineData);
			}
		}
		#endregion
	}
}
