/*
 * SectionMembershipQuery keeps optional membership query settings in view state and copies only
 * those explicitly set onto a query. SectionMembershipList builds an implicit query for media
 * gallery sections from the page context and applies those overrides to it. It then fetches the
 * memberships, either through a custom implementation or the membership store, and passes the
 * totals to the pager. Changing the page resets an implicit DataSource to null, so the next read
 * runs the query again. The list hides itself when the current user lacks Download permission on
 * the current gallery.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Resources;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class SectionMembershipQuery :  QueryOverrideBase
	{
		/// <summary>
		/// Reads -1 when unset. ApplyQueryOverrides tests the view state entry itself, so only an
		/// explicitly set ID overrides the query, even one set to -1.
		/// </summary>
		public int SectionID
		{
			get
			{
				object val = this.ViewState["SectionID"];
				if (val != null)
					return (int)val;
				return -1;
			}
			set 
			{
				this.ViewState["SectionID"] = value;
			}
		}

		public string SectionApplicationKey
		{
			get
			{
				return (string)(this.ViewState["SectionApplicationKey"] ?? string.Empty);
			}
			set
			{
				this.ViewState["SectionApplicationKey"] = value;
			}
		}

		public int UserID
		{
			get
			{
				object val = this.ViewState["UserID"];
				if (val != null)
					return (int)val;
				return -1;
			}
			set 
			{
				this.ViewState["UserID"] =  value;
			}
		}

		public string UserName
		{
			get
			{
				return (string)(this.ViewState["UserName"] ?? string.Empty);
			}
			set
			{
				this.ViewState["UserName"] =  value;
			}
		}

		public SectionMembershipType MembershipType
		{
			get
			{
				return (SectionMembershipType)(this.ViewState["MembershipType"] ?? SectionMembershipType.None);
			}
			set
			{
				this.ViewState["MembershipType"] = value;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				return (SortOrder)(this.ViewState["SortOrder"] ?? SortOrder.Ascending);
			}
			set
			{
				this.ViewState["SortOrder"] = value;
			}
		}

		public SectionMembershipSortBy SortBy
		{
			get
			{
				return (SectionMembershipSortBy)(this.ViewState["SortBy"] ?? SectionMembershipSortBy.LastModified);
			}
			set
			{
				this.ViewState["SortBy"] = value;
			}
		}

		public SectionMembershipQueryType QueryType
		{
			get
			{
				object val = this.ViewState["QueryType"];
				if (val != null)
					return (SectionMembershipQueryType)val;
				// SectionMembers is the default query type, the same one the list uses when it has
				// no overrides.
				return SectionMembershipQueryType.SectionMembers;
			}
			set 
			{
				this.ViewState["QueryType"] = value;
			}
		}

		#region Overrides
		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.SectionMembershipQuery query = baseQuery as CommunityServer.Components.SectionMembershipQuery;

			if (query != null)
			{
				#region Overrides

				// An explicit SectionID takes precedence over SectionApplicationKey. The key is
				// looked up with ApplicationType.Unknown, and if no section is found, the query's
				// section stays as the implicit query set it.
				if (this.ViewState["SectionID"] != null)
				{
					query.SectionID = this.SectionID;
				}
				else if (this.ViewState["SectionApplicationKey"] != null)
				{
					Section section = Sections.GetSection(this.SectionApplicationKey, ApplicationType.Unknown);
					if (section != null)
						query.SectionID = section.SectionID;
				}

				if (this.ViewState["UserID"] != null)
				{
					query.UserID = this.UserID;
				}
				else if (this.ViewState["UserName"] != null)
				{
					// A user name is used only when no UserID was set, and an unknown name leaves
					// the query's user unchanged.
					CommunityServer.Components.User user = Users.FindUserByUsername(this.UserName);
					if (user != null)
						query.UserID = user.UserID;
				}


				if (this.ViewState["MembershipType"] != null)
				{
					query.MembershipType = this.MembershipType;
				}

				if (this.ViewState["SortBy"] != null )
				{
					query.SortBy = this.SortBy;
				}

				if (this.ViewState["SortOrder"] != null)
				{
					query.SortOrder = this.SortOrder;
				}

				// Paging values come from the base class and are copied only when they are
				// present.
				if (this.HasPageIndex)
				{
					query.PageIndex = this.PageIndex;
				}

				if (this.HasPageSize)
				{
					query.PageSize = this.PageSize;
				}
				#endregion
			}
		}
	#endregion


	}

	public class SectionMembershipList : PreTemplatedListBase
	{

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			MediaGallery mg = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);

			if (mg != null)
			{
				// Hides the list when the user cannot download from the current gallery. Without a
				// current gallery, the list stays visible.
				if (!Permissions.ValidatePermissions(mg, Permission.Download, context.User))
				{
					this.AutomatedVisible = false;
				}
			}
		}

		#region Query Overrides
		private SectionMembershipQuery _queryOverrides = null;

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[DescriptionAttribute("Overrides from the default implicit query")]
        [DefaultValue(null)]
        public virtual SectionMembershipQuery QueryOverrides
		{
			get
			{
				return _queryOverrides;
			}
			set
			{
				// Swapping the override control also moves it in the child controls, so the old
				// one is removed before the new one is added.
				if (_queryOverrides != null)
				{
					this.Controls.Remove(_queryOverrides);
				}

				_queryOverrides = value;

				if (_queryOverrides != null)
				{
					this.Controls.Add(_queryOverrides);
				}
			}

		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (this.QueryOverrides != null)
				this.Controls.Add(this.QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}
		#endregion

		private List<SectionMembership> _sectionMemberships;

		public override object DataSource
		{
			get
			{
				if (_sectionMemberships == null)
				{
					#region Implicit Query
					CommunityServer.Components.SectionMembershipQuery query = new CommunityServer.Components.SectionMembershipQuery();
					// The implicit query is always limited to media gallery sections.
					query.SectionApplicationType = ApplicationType.MediaGallery;

					SectionMembershipQueryType queryType = this.QueryOverrides == null ? SectionMembershipQueryType.SectionMembers : this.QueryOverrides.QueryType;
					switch (queryType)
					{
						// AccessingUserMembership uses the signed-in user from the context, while
						// CurrentUserMembership uses the user that GetCurrentUser resolves for
						// this control.
						case SectionMembershipQueryType.AccessingUserMembership:
							query.UserID = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.UserID;
							break;
						case SectionMembershipQueryType.CurrentUserMembership:
							User user = CSControlUtility.Instance().GetCurrentUser(this);
							if (user != null)
								query.UserID = user.UserID;
							break;
						// Context narrows the query to both the current gallery and the resolved
						// user, each only when it is found.
						case SectionMembershipQueryType.Context:
							MediaGallery blog = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
							if (blog != null)
								query.SectionID = blog.SectionID;
							User user2 = CSControlUtility.Instance().GetCurrentUser(this);
							if (user2 != null)
								query.UserID = user2.UserID;
							break;
						case SectionMembershipQueryType.SectionMembers:
						default:
							MediaGallery gallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
							if (gallery != null)
								query.SectionID = gallery.SectionID;
							break;

					}
					#endregion Implicit Query
				
					#region Overrides
					if (this.QueryOverrides != null)
					{
						// Overrides run after the implicit values are filled in, so any value set
						// explicitly replaces them.
						this.QueryOverrides.ApplyQueryOverrides(query);
					}
					#endregion Overrides

					#region Results
					int totalUsers = 0;
					if (this.QueryOverrides != null && this.QueryOverrides.HasQueryImplementation)
					{
						// A custom query implementation replaces both the store lookup and the
						// Filter step, and it supplies the total itself.
						_sectionMemberships = this.QueryOverrides.QueryImplementation.GetQueryResults<SectionMembership>(query, out totalUsers);
					}
					else
					{
						// The narrowest store lookup is chosen. For example, user 5, section 12
						// and type Member give a list of zero or one membership. User 5 alone
						// fetches all of that user's memberships. Without a positive user or
						// section, the list is empty.
						if (query.UserID > 0 && query.SectionID > 0 && query.MembershipType != SectionMembershipType.None)
						{
							_sectionMemberships = new List<SectionMembership>();
							SectionMembership sectionMembership = SectionMemberships.GetSectionMembership(query.SectionID, query.UserID, query.MembershipType);
							if (sectionMembership != null)
								_sectionMemberships.Add(sectionMembership);
						}
						else if (query.UserID > 0)
						{
							_sectionMemberships = SectionMemberships.GetSectionMemberships(query.UserID);
						}
						else if (query.SectionID > 0 && query.MembershipType != SectionMembershipType.None)
						{
							_sectionMemberships = SectionMemberships.GetSectionMembership(query.SectionID, query.MembershipType);
						}
						else if (query.SectionID > 0)
						{
							_sectionMemberships = SectionMemberships.GetSectionMembership(query.SectionID);
						}
						else
						{
							_sectionMemberships = new List<SectionMembership>();
						}

						// Filter applies the rest of the query to the fetched list and writes the
						// record count into totalUsers for the pager.
						_sectionMemberships = SectionMemberships.Filter(_sectionMemberships, query, ref totalUsers);
					}

					if (this.QueryOverrides != null && this.QueryOverrides.Pager != null)
					{
						this.QueryOverrides.Pager.PageIndex = query.PageIndex;
						this.QueryOverrides.Pager.PageSize = query.PageSize;
						this.QueryOverrides.Pager.TotalRecords = totalUsers;

						// The handler is subscribed each time the list is rebuilt, so a page
						// change runs PageIndexChanged.
						this.QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						this.QueryOverrides.Pager.DataBind();
					}
					#endregion Results
				}

				return _sectionMemberships;
			}
			set
			{
				if (value is List<SectionMembership>)
				{
					_sectionMemberships = value as List<SectionMembership>;
					// An explicitly supplied list is marked as not implicit, so PageIndexChanged
					// will not discard it.
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Setting null returns the list to its implicit query, which runs again on the
					// next read of DataSource.
					_sectionMemberships = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					this.RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<SectionMembership> object");
			}
		}

		public override void FlagForDataBinding()
		{
			// Clears the cached list before flagging, so binding runs the query again.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (this._isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			SectionMembership membership = dataItemContainer.DataItem as SectionMembership;
			if (membership != null)
			{
				SectionMembershipData data = new SectionMembershipData();
				data.DataSource = membership;
				// The item text is the username from the user store, looked up by the membership's
				// UserID.
				data.Text = Users.GetUser(membership.UserID, false).Username;
				listItem.Controls.Add(data);
			}
		}

		private bool _isImplicitDataSource = true;
	}
}
