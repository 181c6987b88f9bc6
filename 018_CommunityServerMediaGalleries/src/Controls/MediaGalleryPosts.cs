/*
 * Lists media gallery posts for data binding and supplies a rating data source.
 * MediaGalleryPostList builds its posts lazily on the first read of DataSource. It scopes a query
 * to the current gallery, or across galleries of the current group, fills in defaults, lets an
 * optional MediaGalleryPostQuery child override them, fetches from one of three sources and
 * updates the override's pager. The result is cached until DataSource is set to null, which
 * FlagForDataBinding does, and an explicitly assigned list turns off the self-fetching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using Group = CommunityServer.Components.Group;
using CommunityServer.MediaGalleries;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Databindable list implementation of media gallery posts
	/// </summary>
	public class MediaGalleryPostList : PreTemplatedListBase
	{
		private MediaGalleryPostQuery _queryOverrides;
		/// <summary>
		/// Cached result; null means the next DataSource read queries again.
		/// </summary>
		private List<MediaGalleryPost> _entries;

		/// <summary>
		/// A MediaGalleryPostQuery control for specifying query overrides
		/// </summary>
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Description("Overrides from the default implicit query"), Browsable(false)]
		public virtual MediaGalleryPostQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				// The old override control is removed before the new one is added, so only one
				// stays among the child controls.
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
			// Re-added here so the override control is in the control tree whenever property
			// controls are rebuilt.
			if (QueryOverrides != null)
			{
				Controls.Add(QueryOverrides);
			}
			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// True while the list fetches its own posts; false once a caller assigns a list, so page
		/// changes then leave the data alone.
		/// </summary>
		bool _isImplicitDataSource = true;
		/// <summary>
		/// Gets or sets a list of posts
		/// </summary>
		public override object DataSource
		{
			get 
			{
				if (_entries == null)
				{
					//Fetch the data
					MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();

					CSContext cs =
                        MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

					//Handle sections
					MediaGallery mediaGallery =
                        MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);

					if (mediaGallery != null)
					{
						query.SectionID = mediaGallery.SectionID;
					}
					else
					{
						// With no gallery but a current hub, an empty list is cached and returned
						// without running any query.
						if (MediaGalleryControlUtility.Instance().GetCurrentHub(this) != null)
						{
							_entries = new List<MediaGalleryPost>();
							return _entries;
						}

						// Without a gallery the query spans galleries, narrowed to the current
						// group when there is one.
						query.IsAggregate = true;

						Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
						if (group != null)
						{
							query.GroupID = group.GroupID;
						}
					}

					//Default paging
					query.PageIndex = 0;
					// The page size comes from AggregatePostCount even when a single gallery is
					// shown.
					query.PageSize = MediaGalleryConfiguration.Instance().AggregatePostCount;

					//Default include categories
					query.IncludeCategories = true;
					query.ApplicationPostType = MediaGalleryPostType.File;

					//Default to approved over spam
					query.OnlyApproved = true;
					
					//Add tags for tag sections
					string[] tags =
                        MediaGalleryControlUtility.Instance().GetCurrentTags(this);
					if (tags != null)
					{
						query.Tags = tags;
					}


					// Overrides are applied after all defaults so that they win over them.
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);


					int totalRecords;
					// There are three sources: a custom query implementation on the override
					// control, the normal post query when there are no overrides or QueryType is
					// Default, and otherwise posts fetched through Moderate.GetPosts for the
					// section.
					if (QueryOverrides != null  && QueryOverrides.HasQueryImplementation)
					{
						_entries = QueryOverrides.QueryImplementation.GetQueryResults<MediaGalleryPost>(query, out totalRecords);
					}
					else
					{
						if (QueryOverrides == null  || QueryOverrides.QueryType == MediaGalleryPostQueryType.Default)
						{
							
                            ThreadSet threads = 
                                MediaGalleryPosts.GetMediaGalleryPosts(query, true, query.IsAggregate);
							_entries = new List<MediaGalleryPost>();
							foreach (MediaGalleryPost post in threads.Threads)
							{
								_entries.Add(post);
							}
							totalRecords = threads.TotalRecords;
						}
						else
						{
							int postId = query.SectionID;                            
							// Without a positive SectionID this path yields an empty list with a
							// total of 0.
							if (postId > 0)
							{
								PostSet posts = Moderate.GetPosts(query.SectionID, query.PageIndex, query.PageSize, 0, 0);
								_entries = new List<MediaGalleryPost>();
								foreach (MediaGalleryPost post in posts.Posts)
								{
									_entries.Add(post);
								}
								totalRecords = posts.TotalRecords;
							}
							else
							{
								_entries = new List<MediaGalleryPost>();
								totalRecords = 0;
							}
							
						}
					}
					// The pager gets the page, size and total actually used, and calls
					// PageIndexChanged when the user changes page.
					if ((QueryOverrides != null) && (QueryOverrides.Pager != null))
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				return _entries;
			}
			set
			{
				// An assigned list is bound as given, and the implicit query no longer runs.
				if (value is List<MediaGalleryPost>)
				{
					_entries = value as List<MediaGalleryPost>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Null clears the cache, so the next read runs the implicit query again.
					_entries = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();

					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<MediaGalleryPost> object");
				}
			}
		}

        /// <summary>
        /// Require a new data bind for client-side events to manipulate the repeater and re-bind with 
        /// cached data, rather than try and re-manipulate the data source.
        /// </summary>
        public override void FlagForDataBinding()
        {
            this.DataSource = null;
            base.FlagForDataBinding();
        }

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// A page change only forces a re-query when the list came from the implicit query.
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			MediaGalleryPost post = dataItemContainer.DataItem as MediaGalleryPost;
			// Items that are not media gallery posts get no default content.
			if (post == null)
				return;
			// Default content is a link to the post's view page, with the post subject as its
			// text.
			MediaGalleryPostData postData = new MediaGalleryPostData();
			postData.DataSource = post;
			postData.Text = post.Subject;
			postData.LinkTo = MediaGalleryPostLinkTo.View;
			listItem.Controls.Add(postData);
		}
	}


    public class RatingPropertyComparison : PropertyComparisonBase
	{
		private Rating _dataSource;
		public override object DataSource
		{
			get 
			{
				// Taken from the current context on first read and then cached; assigning anything
				// other than a Rating, null included, throws.
				if (_dataSource == null)
					_dataSource = MediaGalleryControlUtility.Instance().GetCurrentRating(this);
				return _dataSource;
			}
			set
			{
				if (value is Rating)
				{
					_dataSource = (Rating)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Rating object");
				}
			}
		}
	}

}
