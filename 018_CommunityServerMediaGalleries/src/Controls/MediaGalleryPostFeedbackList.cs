using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostFeedbackList : PreTemplatedListBase
	{
		private MediaGalleryPostQuery _queryOverrides = null;

		[Browsable(false)]
		[Description("Overrides from the default implicit query")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue((string)(null))]
		public virtual MediaGalleryPostQuery QueryOverrides
		{
			get { return _queryOverrides; }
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
				Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		private bool _isImplicitDataSource = true;

		private List<MediaGalleryPost> _entries = null;

		/// <summary>
		/// Gets or Sets the datasource used to populate the post list.
		/// If no datasource is defined, an implicit one will be created which produces the list of comments on posts from the MediaGallery specified in the URL or from all MediaGalleries.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The implicit query runs at most once per instance; FlagForDataBinding or a null
				// assignment clears the cached list so it runs again.
				if (_entries is null)
				{
					MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
					query.SortBy = MediaGalleryPostSortBy.PostDate;
					query.SortOrder = SortOrder.Descending;

					CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
					
					MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
					if (mediaGallery is not null)
					{
						query.SectionID = mediaGallery.SectionID;
					}
					else
					{
						// On a hub with no gallery, an empty list is returned instead of falling
						// back to an aggregate query that would show posts from other hubs.
						if (MediaGalleryControlUtility.Instance().GetCurrentHub(this) is not null)
						{
							// We're on a hub and we've already attempted to bind to the hub's galleries.  No galleries were found, so let's not
							// show posts from other hubs.
							_entries = new List<MediaGalleryPost>();
							return _entries;
						}

						query.IsAggregate = true;

						Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
						if (group is not null)
						{
							query.GroupID = group.GroupID;
						}
					}

					MediaGalleryPost post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
					if (post is not null)
					{
						// ParentID is copied from the current post's ParentID, not from its
						// PostID.
						query.ParentID = post.ParentID;
					}

					query.PageIndex = 0;
					// All comments are fetched as one page of up to 999 unless QueryOverrides sets
					// paging.
					query.PageSize = 999;
					query.IncludeCategories = true;
					query.OnlyApproved = true;

					if (this.QueryOverrides is not null)
						QueryOverrides.ApplyQueryOverrides(query);

					// Force the ApplicationType to Comment to ensure we only have comments.

					query.ApplicationPostType = MediaGalleryPostType.Comment;

					int totalRecords;
					if (QueryOverrides is not null && QueryOverrides.HasQueryImplementation)
					{
						_entries = QueryOverrides.QueryImplementation.GetQueryResults<MediaGalleryPost>(query, out totalRecords);
					}
					else
					{
						ThreadSet threadSet = MediaGalleryPosts.GetMediaGalleryPosts(query, true, query.IsAggregate);
						_entries = new List<MediaGalleryPost>();

						foreach (MediaGalleryPost mediaGalleryPost in threadSet.Threads)
						{
							_entries.Add(mediaGalleryPost);
						}

						totalRecords = threadSet.TotalRecords;
					}

					if (QueryOverrides is not null && QueryOverrides.Pager is not null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						// A handler is attached each time the implicit query runs.
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}

				return _entries;
			}
			set
			{
				if (value is List<MediaGalleryPost>)
				{
					_entries = value as List<MediaGalleryPost>;
					_isImplicitDataSource = false;

					RequiresDataBinding = true;

					OnDataPropertyChanged();
				}
				else if (value is null)
				{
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
		/// Forces the list to be databound once.
		/// </summary>
		public override void FlagForDataBinding()
		{
			DataSource = null;
			base.FlagForDataBinding();

		}


		/// <summary>
		/// Called when the pager's PageIndex has changed.
		/// The implicit dataset of posts will be invalidated so any calls to GetData will re-query the database.
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An explicitly assigned list is left alone on page change; only the implicit list is
			// re-queried.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// The default implementation of binding a post comment to the PostLisItem.
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			MediaGalleryPost post = dataItemContainer.DataItem as MediaGalleryPost;

			if (post != null)
			{
				MediaGalleryPostFeedbackData postData = new MediaGalleryPostFeedbackData();
				postData.DataSource = post;
				postData.Text = post.Subject;
				postData.LinkTo = MediaGalleryPostFeedbackLinkTo.Comment;

				listItem.Controls.Add(postData);
			}
		}
	}
}
