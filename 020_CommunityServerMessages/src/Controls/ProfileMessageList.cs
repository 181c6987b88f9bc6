/*
 * Templated list of profile messages that builds its own query when no list is bound. The
 * DataSource getter maps the QueryOverrides query type (CommentsForCurrentUser by default) to a
 * stored query type and user ID, then hands the query to QueryOverrides. It runs either a custom
 * query implementation or Messaging.GetProfileMessages and passes the total count to an optional
 * pager. A bound list replaces this until DataSource is set to null, which FlagForDataBinding does
 * to force a new query. Each item is rendered by a ProfileMessageData control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class ProfileMessageList : PreTemplatedListBase
	{
		/// <summary>
		/// True while the list comes from the built-in query; assigning a List turns it off and
		/// assigning null turns it back on.
		/// </summary>
		bool _isImplicitDataSource = true;
		ProfileMessageQuery _queryOverrides = null;
		/// <summary>
		/// Cached result; null means the next DataSource read runs the query again.
		/// </summary>
		List<ProfileMessage> _messages = null;

		[
			PersistenceMode(PersistenceMode.InnerProperty),
			Browsable(false),
			Description("Overrides from the default implicit query"),
			DefaultValue(null)
		]
		public virtual ProfileMessageQuery QueryOverrides
		{
			get
			{
				return _queryOverrides;
			}
			set
			{
				if (_queryOverrides != null)
				{
					Controls.Remove(_queryOverrides);
				}
				_queryOverrides = value;
				if (_queryOverrides != null)
				{
					Controls.Add(_queryOverrides);
				}
			}
		}
		
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
			{
				// Puts QueryOverrides back into Controls before the base adds its own property
				// controls.
				Controls.Add(QueryOverrides);
			}
			
			base.AddPropertyControls(dataBinding);
		}
		
		/// <summary>
		/// Get/Set the DataSource as a List of ProfileMessage objects
		/// </summary>
		/// <remarks>
		/// If set to null, the data source will revert to an implicit, unbound list.
		/// If not set, the default data source will return all ProfileMessage objects for the current user
		/// </remarks>
		// Override PreTemplatedListBase.DataSource to do custom binding and data source discovery
		public override object DataSource
		{
			get
			{
				// No manually-bound data source, so deliver implicit data source
				if (_messages == null)
				{
					CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

					CommunityServer.Messages.ProfileMessageQuery msgQuery = new CommunityServer.Messages.ProfileMessageQuery ();
					// The "Accessing" types use the signed-in viewer and the "Current" types use
					// the user that GetCurrentUser resolves for this control. For example,
					// AnnouncementsForAccessingUser for viewer 42 becomes AnnouncementsByUser with
					// UserId 42.
					ProfileMessageQueryType queryType = (QueryOverrides == null) ? ProfileMessageQueryType.CommentsForCurrentUser : QueryOverrides.QueryType;
					// Cleared when the needed user is anonymous or missing; the list is then empty
					// and no query runs.
					bool proceedWithQuery = true;

					// A query type not listed here leaves msgQuery at its defaults with
					// proceedWithQuery still true.
					switch (queryType)
					{
						case (ProfileMessageQueryType.AnnouncementsForAccessingUser):
							if (csContext.User.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.AnnouncementsByUser;
								msgQuery.UserId = csContext.User.UserID;
							}
							break;
						case (ProfileMessageQueryType.AnnouncementsForCurrentUser):
							User announcementsForUser = MessagingControlUtility.Instance().GetCurrentUser(this);
							if (announcementsForUser == null || announcementsForUser.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.AnnouncementsByUser;
								msgQuery.UserId = announcementsForUser.UserID;
							}
							break;
						case (ProfileMessageQueryType.CommentsByAccessingUser):
							if (csContext.User.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.CommentsByUser;
								msgQuery.UserId = csContext.User.UserID;
							}
							break;
						case (ProfileMessageQueryType.CommentsByCurrentUser):
							User commentsByUser = MessagingControlUtility.Instance().GetCurrentUser(this);
							if (commentsByUser == null || commentsByUser.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.CommentsByUser;
								msgQuery.UserId = commentsByUser.UserID;
							}
							break;
						case (ProfileMessageQueryType.CommentsForAccessingUser):
							if (csContext.User.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.CommentsForUser;
								msgQuery.UserId = csContext.User.UserID;
							}
							break;
						case (ProfileMessageQueryType.CommentsForCurrentUser):
							User commentsForUser = MessagingControlUtility.Instance().GetCurrentUser(this);
							if (commentsForUser == null || commentsForUser.IsAnonymous)
								proceedWithQuery = false;
							else
							{
								msgQuery.QueryType = CommunityServer.Messages.ProfileMessageQueryType.CommentsForUser;
								msgQuery.UserId = commentsForUser.UserID;
							}
							break;
					}

					if (QueryOverrides != null)
					{
						// Called after the switch, even when no query will run, and gets the query
						// built so far.
						QueryOverrides.ApplyQueryOverrides(msgQuery);
					}

					int totalRecords = 0;
					if (proceedWithQuery)
					{
						// A custom implementation replaces the built-in lookup and reports its own
						// total.
						if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
						{
							_messages = QueryOverrides.QueryImplementation.GetQueryResults<ProfileMessage>(msgQuery, out totalRecords);
						}
						else
						{
							MessageCollection queryResult = Messaging.GetProfileMessages(msgQuery);
							if (queryResult != null)
							{
								// TotalCount counts matches across all pages, not just the items
								// returned for this page.
								totalRecords = queryResult.TotalCount;

								_messages = new List<ProfileMessage>();
								foreach (ProfileMessage queryItem in queryResult)
								{
									_messages.Add(queryItem);
								}
							}
							else
							{
								_messages = new List<ProfileMessage>();
							}
						}
					}
					else
					{
						// A blocked query gives an empty list and a total of zero, so a pager
						// still binds with no records.
						_messages = new List<ProfileMessage>();
					}

					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
						QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						// Subscribed again each time the implicit query runs.
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}
				}

				return _messages;
			}

			set
			{
				// manually-bound data source specified
				if (value is List<ProfileMessage>)
				{
					_messages = value as List<ProfileMessage>;
					_isImplicitDataSource = false;
					// Both accepted branches mark the control for rebinding and raise the
					// data-changed notification.
					base.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				// null data source specified; default to implicit data source
				else if (value == null)
				{
					_messages = null;
					_isImplicitDataSource = true;
					base.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<ProfileMessage> object");
				}
			}
		}

		/// <summary>
		/// Setting DataSource to null drops the cache and returns to the implicit source, so a
		/// manually bound list is discarded as well.
		/// </summary>
		public override void FlagForDataBinding()
		{
			// force a new data source query for this list
			DataSource = null;
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Only the implicit source is re-queried; with a manually bound list, a page change does
		/// not rebind.
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// force a new implicit data source query for this list
			if (_isImplicitDataSource)
				((PreTemplatedWrappedRepeaterBase)this).FlagForDataBinding();
		}

		// Override PreTemplatedListBase to add default item content, including process and rendering logic
		// for each item in the list
		protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			// Data items of any other type produce no content.
			ProfileMessage message = dataItemContainer.DataItem as ProfileMessage;
			if (message != null)
			{
				ProfileMessageData ucMessage = new ProfileMessageData();
				ucMessage.DataSource = message;
				listItem.Controls.Add(ucMessage);
			}
		}
	}
}
