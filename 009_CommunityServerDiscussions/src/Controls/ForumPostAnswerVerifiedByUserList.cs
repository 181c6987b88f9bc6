/*
 * Templated list control that shows one user tied to the current forum post: by default the user
 * who verified its answer, or the user who suggested it when QueryOverrides has type
 * AnswerSuggestedBy. DataSource lazily turns that user ID into a User, hides the control when the
 * ID is not positive, and feeds a pager if the overrides carry one. Each bound User is rendered as
 * a UserData link to that user's home.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Lists the user who verified or suggested the answer of the current forum post.
	/// </summary>
	public class ForumPostAnswerVerifiedByUserList : PreTemplatedListBase
	{
		private bool _isImplicitDataSource = true;
		private ForumPostAnswerVerifiedByQuery _queryOverrides;

		private List<User> _users;

		[Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		Description("Overrides from the default implicit query"),
		DefaultValue(null)]
		public virtual ForumPostAnswerVerifiedByQuery QueryOverrides
		{
			get{return _queryOverrides;}
			set
			{
				// Removing the previous override before adding the new one keeps at most one query
				// control among the children when the property is reassigned.
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);

				_queryOverrides = value;

				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
	
			}
		}

		/// <summary>
		/// Adds the override control, if one is set, before the base builds its own property
		/// controls.
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls (dataBinding);
		}

		/// <summary>
		/// Gets or sets the data source
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The lookup runs only while _users is null, so a list set through the setter, or
				// found by an earlier read, is returned as is.
				if (_users == null)
				{
					ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);

					// A missing current post is reported as an InvalidCastException rather than as
					// an empty list.
					if (post == null)
						throw new InvalidCastException("Container must be a valid ForumPost object");

					ForumPostAnswerVerifiedByQuery query = new ForumPostAnswerVerifiedByQuery();

					// Apply the query overrides to the query
					ForumPostAnswerVerifiedByQueryType queryType = (QueryOverrides == null) ? ForumPostAnswerVerifiedByQueryType.AnswerVerifiedBy : QueryOverrides.QueryType;
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					List<User> userList = new List<User>();
					int userID;
					User user = null;
					// Both branches do the same steps on different IDs. A zero or negative ID
					// hides the control through AutomatedVisible, and a user that Users.GetUser
					// does not return is left out, which leaves the list empty.
					switch (queryType)
					{
						case ForumPostAnswerVerifiedByQueryType.AnswerSuggestedBy:
							userID = post.AnswerSuggestedByUserId;
							if (userID <= 0)
								AutomatedVisible = false;
							else
							{
								user = Users.GetUser(userID, false);
								if (user != null)
									userList.Add(user);

							}
                            break;
						default:
							userID = post.AnswerVerifiedByUserId;
							if (userID <= 0)
								AutomatedVisible = false;
							else
							{
								user = Users.GetUser(userID, false);
								if (user != null)
									userList.Add(user);

							}
							break;

					}

					int usersNum = userList.Count;

					// An empty list is not stored, so _users stays null, the getter returns null
					// and the lookup runs again on the next read.
					if (usersNum > 0)
					{
						_users = userList;
					}	

					// The pager gets its page index and size from the query after the overrides
					// are applied, and a total equal to the number of users found, which here is 0
					// or 1. The page-change handler is attached each time this lookup runs.
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = usersNum;

						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}

				return _users;
			}
			set
			{
				// Only a List<User> or null is accepted. A list marks the source as explicit, so
				// later page changes no longer force a rebind; null restores the lazy lookup.
				if (value is List<User>) 
				{
					_users = value as List<User>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				} 
				else 
				{
					if (value == null)
					{
						_users = null;
						_isImplicitDataSource = true;
						OnDataPropertyChanged();
						RequiresDataBinding = true;
					}
					else 
						throw new InvalidCastException("DataSource must be a valid List<User> object");
				}
			}
		}

		/// <summary>
		/// Clearing the base's bound data first makes the next binding read DataSource again.
		/// </summary>
		public override void FlagForDataBinding()
		{
			//clear out any previously bound value, so that data binding
			//will be forced to rebind from DataSource
			base.DataSource = null;
			base.FlagForDataBinding();
		}


		/// <summary>
		/// Rebinds on a page change only when the source is implicit; a list set by the caller is
		/// kept.
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Forcing lazy load
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			User u = dataItemContainer.DataItem as User;

			// Data items that are not User objects are skipped and get no content.
			if (u != null) {
				UserData ud = new UserData();
				ud.DataSource = u;
				ud.Text = u.DisplayName;
				ud.LinkTo = UserLinkTo.UserHome;
				listItem.Controls.Add(ud);

            }

        }

	}
}
