/*
 * Lists post categories in a templated control and works out its own data when no list is
 * assigned. The DataSource getter decides between the current post's categories and the current
 * gallery's categories, applies overrides, filters and pages the result through
 * PostCategories.Filter, and caches it until the data source is reset. Assigning a list switches
 * the control to explicit data, while assigning null or flagging for data binding returns it to
 * the implicit query, which pager page changes then rerun.
 */
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace CommunityServer.MediaGalleries.Controls
{
	public class PostCategoryList : PreTemplatedListBase
	{
		/// <summary>
		/// Puts the overrides control into the control tree before the base class adds its own
		/// property controls.
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (this.QueryOverrides != null)
			{
				Controls.Add(this.QueryOverrides);
			}
			base.AddPropertyControls(dataBinding);
		}

		private PostCategoryQuery _queryOverrides = null;

		[
		Description("Overrides from the default implicit query")
		, DefaultValue(null)
		, PersistenceMode(PersistenceMode.InnerProperty)
		, Browsable(false)
		]
		public virtual PostCategoryQuery QueryOverrides
		{
			get { return _queryOverrides; }
			// Swaps the overrides child control so that the one currently assigned is the one in
			// the Controls collection.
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

		protected virtual CommunityServer.Components.PostCategoryQuery GetPostCategoryQuery()
		{
			return new CommunityServer.Components.PostCategoryQuery();
		}

		bool _isImplicitDataSource = true;
		/// <summary>
		/// Cached result of the implicit query or the list assigned through DataSource; null means
		/// the getter must query again.
		/// </summary>
		private System.Collections.Generic.List<PostCategory> _postCategories = null;

		public override object DataSource
		{
			// Runs the query only when nothing is cached, so repeated reads during one binding
			// reuse the same list.
			get
			{
				if (_postCategories == null)
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
					CommunityServer.Components.PostCategoryQuery query = GetPostCategoryQuery();
					// Defaults to the section's categories; it changes to the post's categories
					// when the overrides set a type or when a post is found in the control tree.
					PostCategoryQueryType queryType = PostCategoryQueryType.ForSection;

					// Check if a category container control is up the tree.  If so, get the parent category from that.
					PostCategory cat = CSControlUtility.Instance().GetCurrentPostCategory(this);
					if (cat != null)
					{
						query.ParentCategoryID = cat.CategoryID;
					}

					//	decide how to treat the control, if not overridden in the control properties
					if (QueryOverrides != null && QueryOverrides.IsQueryTypeSet)
					{
						queryType = QueryOverrides.QueryType;
					}
					else
					{
						Post post = CSControlUtility.Instance().GetCurrentPost(this);

						if (post != null)
						{
							queryType = PostCategoryQueryType.ForPost;
						}
					}

					// Overrides are applied after the parent category is set from the tree, so an
					// explicit override value can replace it.
					if (QueryOverrides != null)
					{
						QueryOverrides.ApplyQueryOverrides(query);
					}

					// execute the query
					List<PostCategory> categories = null;

					switch (queryType)
					{
						case PostCategoryQueryType.ForPost:
							{
								categories = GetPostCategoriesForCurrentPost();
							}
							break;
						default:
							{
								categories = GetPostCategoriesForCurrentSection(query.ParentCategoryID);
							}
							break;
					}
					// apply paging and sorting

					if (categories != null)
					{
						int totalRecords = 0;
						
						// Filtering sorts and pages the list and reports the unpaged count through
						// totalRecords, which feeds the pager below.
						_postCategories = PostCategories.Filter(categories, query, ref totalRecords);

						if (QueryOverrides != null && QueryOverrides.Pager != null)
						{
							QueryOverrides.Pager.PageIndex = query.PageIndex;
							QueryOverrides.Pager.PageSize = query.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							// Rebinding on page change goes through PageIndexChanged, which only
							// reruns the query for implicit data.
							QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
							QueryOverrides.Pager.DataBind();
						}
					}
					else if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.TotalRecords = 0;
						QueryOverrides.Pager.DataBind();
					}
				}
				return _postCategories;
			}
			// Only List<PostCategory> or null are accepted; any other value throws
			// InvalidCastException.
			set
			{
				if (value is System.Collections.Generic.List<PostCategory>)
				{
					_postCategories = value as System.Collections.Generic.List<PostCategory>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_postCategories = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					// flag for implicit databind
					RequiresDataBinding = true;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid List<PostCategory> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing the data source empties the cache and marks the data implicit, so the next
			// read runs the query again.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		protected virtual List<PostCategory> GetPostCategoriesForCurrentPost()
		{
			MediaGalleries.Components.MediaGalleryPost post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
            if (post != null)
			{
				return MediaGalleryPosts.GetMediaGalleryPostCategories(post);
			}
			return null;
		}

		protected virtual List<PostCategory> GetPostCategoriesForCurrentSection(int parentCategoryID)
		{
			MediaGallery section = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);

			if (section != null)
			{
				return PostCategories.GetCategories(section.SectionID);
			}
			return null;
		}

		/// <summary>
		/// Shows each category as a PostCategoryData control with the category name as text, linked
		/// to the tags browser; items that are not a PostCategory add nothing.
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			PostCategory category = dataItemContainer.DataItem as PostCategory;

			if (category != null)
			{
				PostCategoryData categoryData = new PostCategoryData();

				categoryData.DataSource = category;

				categoryData.Text = category.Name;
				categoryData.LinkTo = PostCategoryLinkTo.TagsBrowser;

				listItem.Controls.Add(categoryData);
			}
		}
	}
}
