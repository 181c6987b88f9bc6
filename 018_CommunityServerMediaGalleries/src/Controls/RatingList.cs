using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	public class RatingList : PreTemplatedListBase
	{
		private RatingQuery _queryOverrides;

		[PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null),
		Description("Overrides from the default implicit query"), Browsable(false)]
		public virtual RatingQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null) Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null) Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null) Controls.Add(QueryOverrides);
			base.AddPropertyControls(dataBinding);
		}

		private List<Rating> _ratings;

		public override object DataSource
		{
			get
			{
				if (_ratings == null)
				{
					// Data is fetched once and cached in _ratings; setting DataSource to null
					// clears the cache so the next read queries again.
					CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

					CommunityServer.Components.RatingQuery postQuery = new CommunityServer.Components.RatingQuery();

					int threadId = MediaGalleryControlUtility.Instance().GetCurrentThreadID(this);
					// A current thread sets the item first; a current blog post below takes
					// precedence when section ratings are configured for blogs.
					if (threadId > 0)
					{
						postQuery.ItemID = threadId;
						postQuery.RatingType = RatingType.WeblogPost;
					}

					Post post = MediaGalleryControlUtility.Instance().GetCurrentPost(this);
					if (post != null && post.ApplicationType == ApplicationType.Blog && context.SiteSettings.SectionRatingType == SectionRatingType.Blog)
					{
						postQuery.ItemID = post.PostID;
						postQuery.RatingType = RatingType.Blog;
					}

					// Overrides are applied after the implicit item is chosen, so explicitly set
					// values win.
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(postQuery);

					int totalRecords = 0;
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
						_ratings = QueryOverrides.QueryImplementation.GetQueryResults<Rating>(postQuery, out totalRecords);
					else
					{
						List<Rating> ratings;
						// ItemID -1 means no item was found; an empty list is still passed through
						// Filter so paging and totalRecords stay consistent, giving 0 records.
						if (postQuery.ItemID > -1)
						{
							ratings = Ratings.GetRatings(postQuery.RatingType, postQuery.ItemID);
						}
						else
							ratings = new List<Rating>();
						_ratings = Ratings.Filter(ratings, postQuery, out totalRecords);
					}

					// The pager is fed the query's final page index and size, which may come from
					// the overrides.
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = postQuery.PageIndex;
						QueryOverrides.Pager.PageSize = postQuery.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}
				}
				return _ratings;
			}
			set
			{
				if (value is List<Rating>)
				{
					_ratings = value as List<Rating>;
					// An explicit list turns off implicit requerying, so page changes do not
					// discard caller-supplied data.
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_ratings = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Rating> object");
			}
		}
		private bool _isImplicitDataSource = true;

		public override void FlagForDataBinding()
		{
			// the overridden DataSource getter always pulls data from the data store,
			// so we need to nullify it if we're forcing a DataBind()
			// otherwise, data-bound controls will never see updated data after updates
			// and the actual DataBind() call will have no effect (since Repeater will see
			// it has already been bound, even though it has an invalid data source)
			((Repeater)this).DataSource = null;
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Handler to handle a page number being changed in the associated pager
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// this only matters if we're using the implicit query, otherwise our query will break
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}

		/// <summary>
		/// Each rating renders as "display name - value", e.g. a rating of 4 by Alex shows "Alex -
		/// 4".
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Rating rating = dataItemContainer.DataItem as Rating;
			if (rating != null)
			{
				RatingData rd = new RatingData();
				rd.DataSource = rating;
                rd.Text = rating.User.DisplayName + " - " + rating.Value.ToString();
				listItem.Controls.Add(rd);
			}
		}
	}
}
