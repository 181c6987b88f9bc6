using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a list of Ratings in Community Server
	/// </summary>
	public class RatingList : PreTemplatedListBase
	{
		/// <summary>
		/// Owned by this control: the setter keeps only the current overrides instance in Controls.
		/// </summary>
		private RatingQuery _queryOverrides;
		private List<Rating> _ratings;

		/// <summary>
		/// The query overrides defines how the Rating list itemsource is queried. If left 
		/// unset, there is implicit querying performed for the default.
		/// </summary>
		[DefaultValue(null), Description("Overrides from the default implicit query")]
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual RatingQuery QueryOverrides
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
			{
				Controls.Add(QueryOverrides);
			}

			base.AddPropertyControls(dataBinding);
		}

		private bool _isImplicitDataSource = true;

		/// <summary>
		/// Gets or sets the data source that populates this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_ratings == null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

					//Setup default queryOverrides
					CommunityServer.Components.RatingQuery defaultQuery = new CommunityServer.Components.RatingQuery();
					if (QueryOverrides != null)
					{
						//Apply local overrides.
						QueryOverrides.ApplyQueryOverrides(defaultQuery);
					}

					//Create datasource from queryOverride values
					List<Rating> allRatings = null;
					// Post ratings default to the current post; every other rating type defaults
					// to the current thread.
					if (defaultQuery.RatingType == RatingType.Post)
					{
						// -1 means the item ID was not set; an explicit ID from QueryOverrides is
						// kept.
						if (defaultQuery.ItemID == -1)
						{
							Post p = CSControlUtility.Instance().GetCurrentPost(this);
							if (p != null)
								defaultQuery.ItemID = p.PostID;
						}
						// When no item can be resolved an empty list is used, so the list binds
						// with zero rows.
						if (defaultQuery.ItemID > -1)
						{
							allRatings = Ratings.GetRatings(defaultQuery.RatingType, defaultQuery.ItemID);
						}
						else
						{
							allRatings = new List<Rating>();
						}
					}
					else
					{
						if (defaultQuery.ItemID == -1)
						{
							defaultQuery.ItemID = CSControlUtility.Instance().GetCurrentThreadID(this);
						}
						if (defaultQuery.ItemID > -1)
						{
							allRatings = Ratings.GetRatings(defaultQuery.RatingType, defaultQuery.ItemID);
						}
						else
						{
							allRatings = new List<Rating>();
						}
					}
					{
						//After getting the data source filter/sort the results
						int totalRecords = 0;
						// totalRecords is the count before paging; for example, 23 ratings with
						// PageSize 10 give the pager 3 pages.
						_ratings = Ratings.Filter(allRatings, defaultQuery, out totalRecords);

						//Handle local pagers
						if (QueryOverrides != null && QueryOverrides.Pager != null)
						{
							QueryOverrides.Pager.PageIndex = defaultQuery.PageIndex;
							QueryOverrides.Pager.PageSize = defaultQuery.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							// The handler is attached each time the list is rebuilt.
							QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
							QueryOverrides.Pager.DataBind();
						}
					}
				}

				return _ratings;
			}
			set
			{
				// Only List<Rating> or null are accepted; null goes back to implicit querying.
				if (value is List<Rating>)
				{
					_ratings = value as List<Rating>;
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
				{
					throw new InvalidCastException("DataSource must be a valid List<Rating> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			//need to reset the data source
			DataSource = null;

			base.FlagForDataBinding();
		}

		/// <summary>
		/// Callback when paging information changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Provides default data binding for the item template
		/// </summary>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Rating rating = dataItemContainer.DataItem as Rating;
			if (rating != null)
			{
				RatingData ratingData = new RatingData();
				ratingData.DataSource = rating;
				// Default text is the rater's display name and value, e.g. "Ann - 4".
				ratingData.Text = rating.User.DisplayName + " - " + rating.Value;
				listItem.Controls.Add(ratingData);
			}
		}
	}
}
