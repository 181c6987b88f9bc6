using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Represents a list of ForumPosts. Can be bound implicitly or explicitly.
	/// </summary>
	public class ForumPostList : PreTemplatedListBase 
	{
		private bool _isImplicitDataSource = true;
		private ForumPostQuery _queryOverrides = null;
		private List<ForumPost> _forumPosts = null;

		/// <summary>
		/// Gets or sets the Query Overrides to use when data is bound implicitly.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Overrides from the default implicit query")]
		public virtual ForumPostQuery QueryOverrides 
		{
			get { return _queryOverrides; }
			set
			{
				// Removing the old override first keeps only one query control in the tree.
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
			// Re-adds the override control so it is part of the tree when designer tags are
			// converted.
			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls (dataBinding);
		}

		/// <summary>
		/// Gets the number of records displayed in the a page
		/// </summary>
		public virtual int ItemCount
		{
			get { return this.Items.Count; }
		}

		/// <summary>
		/// The data source for the control. Set to null to activate implicit binding mode. Set to a <see cref="List{T}"/> of <see cref="CommunityServer.Discussions.Components.ForumPost"/> to use explicit binding mode.
		/// If the list control will itself as the page.
		/// </summary>
		public override object DataSource
		{
			get 
			{
				//Implicitly Provide DataSource
				if(_forumPosts == null)
				{
					CommunityServer.Discussions.Components.ForumPostQuery query = new CommunityServer.Discussions.Components.ForumPostQuery();
					CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(Page);
					CommunityServer.Discussions.Components.Thread thread = ForumControlUtility.Instance().GetCurrentThread(this);
					if (thread != null)
						query.PostID = thread.PostID;
					else
					{
						ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);
						if (post != null)
						{
							// Assumes GetThread finds the post's thread; a null result would throw
							// on the next line.
							thread = Threads.GetThread(post.ThreadID);
							query.PostID = thread.PostID;
						}
					}
					

					// The cookie is read only when a post was resolved, and thread is non-null
					// whenever PostID is set, so the cookie key is safe to build; a non-numeric
					// cookie value makes Int32.Parse throw.
					if(query.PostID > 0 && Context.Request.Cookies["PostSortOrder" + thread.ThreadID] != null)
					{
						query.SortOrder = (SortOrder) Int32.Parse(Context.Request.Cookies["PostSortOrder" + thread.ThreadID].Value);
					}
					else
					{
						query.SortOrder = context.User.PostSortOrder;
					}
					
					query.PageIndex = 0;
					query.PageSize = CommunityServer.Discussions.Components.ForumConfiguration.Instance().PostsPerPage;
					
					//apply any overrides
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					// BEGIN PERMALINK CODE
					// if PermaPostID is passed, we need to lookup the page index for that post.
					if(query.PostID > 0 && query.PageIndex <= 0 && !String.IsNullOrEmpty(context.QueryString["PermaPostID"]))
					{
						int postID = Int32.Parse(context.QueryString["PermaPostID"]);
						// GetPageIndex returns a one-based page, so subtracting one gives the
						// zero-based PageIndex; for example post 57 on page 3 at 20 per page gives
						// index 2.
						query.PageIndex = CommunityServer.Discussions.Components.Posts.GetPageIndex(postID, query.PageSize, (int)query.SortBy, (int)query.SortOrder) - 1;
					}
					// END PERMALINK CODE					

					int totalRecords = 0;
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						_forumPosts = QueryOverrides.QueryImplementation.GetQueryResults<ForumPost>(query, out totalRecords);
					}
					else
					{
						ForumPostQueryType queryType = ForumPostQueryType.Default;
						if (QueryOverrides != null)
							queryType = QueryOverrides.QueryType;
						switch (queryType)
						{
							case ForumPostQueryType.Default:
							default:
								//Default Behavior
								if(query.PostID > 0)
								{
									PostSet posts = Posts.GetPosts(query);
									_forumPosts = new List<ForumPost>();
									foreach (ForumPost post in posts.Posts)
										_forumPosts.Add(post);
									
									totalRecords = posts.TotalRecords;
								}
								break;
							case ForumPostQueryType.Parent:
								if(query.PostID > 0)
								{
									ForumPost post = Posts.GetPost(query.PostID, context.User.UserID,false,false);
									// Skips posts that are their own parent or have no parent, so
									// a thread starter yields an empty list.
									if (post != null && post.ParentID != post.PostID && post.ParentID > 0)
									{
										_forumPosts = new List<ForumPost>();
										_forumPosts.Add(Posts.GetPost(post.ParentID, context.User.UserID,false,false));
										totalRecords = 1;
									}
								}
								else 
								{
									ForumPost post = ForumControlUtility.Instance().GetCurrentParentForumPost(this);
									if (post != null) 
									{
										_forumPosts = new List<ForumPost>();
										_forumPosts.Add(post);
										totalRecords = 1;
									}
								}
								break;
							case ForumPostQueryType.ModeratedPosts:
								Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
								if (forum != null)
								{
									PostSet posts = Moderate.GetPosts(forum.SectionID, query.PageIndex, query.PageSize, 0,0);
									_forumPosts = new List<ForumPost>();
									foreach (ForumPost post in posts.Posts)
										_forumPosts.Add(post);
									totalRecords = posts.TotalRecords;
								}
								break;
							case ForumPostQueryType.ThreadAnswers:
								if(query.PostID > 0)
								{
									PostSet posts = Posts.GetPosts(query);
									_forumPosts = new List<ForumPost>();
									foreach (ForumPost post in posts.Posts)
										if (post != null && (post.PostStatus & PostStatus.IsAnswer) == PostStatus.IsAnswer)
											_forumPosts.Add(post);
									// The count is of answers on the fetched page only, not across
									// the whole thread.
									totalRecords = _forumPosts.Count;
								}
								break;
							case ForumPostQueryType.ThreadStarter:
								if (thread != null) 
								{
									totalRecords = 0;
									_forumPosts = new List<ForumPost>();
									ForumPost post = Posts.GetPost(thread.PostID, context.User.UserID, false, false);
									if (post != null) 
									{
										_forumPosts.Add(post);
										totalRecords = 1;
									}
								}
								break;
						}
						// Every branch that found nothing leaves the list null; an empty list here
						// stops the next read of DataSource from querying again.
						if (_forumPosts == null)
						{
							_forumPosts = new List<ForumPost>();
							totalRecords = 0;
						}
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
				
				return _forumPosts; 
			}
			set
			{
				if(value is List<ForumPost>)
				{
					// An explicit list switches off implicit mode, so pager events no longer
					// trigger a requery.
					_forumPosts = value as List<ForumPost>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true; 
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_forumPosts = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<ForumPost> object");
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
			// Only implicit mode requeries on paging; an explicit list is left for the caller to
			// rebind.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Binds a custom list item of the default type to the ForumPost data
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			ForumPost forumPost = dataItemContainer.DataItem as ForumPost;
			if (forumPost != null)
			{
				ForumPostData ctl = new ForumPostData();
				ctl.DataSource = forumPost;
				ctl.Text = forumPost.Subject;
				ctl.LinkTo = ForumPostLinkTo.Post;
				
				listItem.Controls.Add(ctl);
			}
		}
	}
}
