/*
 * Renders a templated list of blog categories, drawn either from the tags on the current post or
 * from the current blog's categories. The DataSource getter builds the list lazily on first read.
 * It starts from a default query, lets an optional QueryOverrides child adjust it, filters the
 * fetched categories, and pushes paging figures to the override's pager. Assigning a list makes
 * the source explicit. Assigning null clears the cache so the next read rebuilds it from context.
 * Pager page changes only reset the list while the source is implicit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// List of categories or subcategories affecting either the current post or section
	/// </summary>
	public class PostCategoryList : PreTemplatedListBase
	{
		/// <summary>
		/// Optional child control that can fix the query type, adjust the query and carry a pager;
		/// it is kept in Controls while set.
		/// </summary>
		PostCategoryQuery _queryOverrides;
		List<PostCategory> _postCategories;

		/// <summary>
		/// Overrides from the default implicit query
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Description("Overrides from the default implicit query"), DefaultValue(null), Browsable(false)]
		public virtual PostCategoryQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				// Removes the previous override from the child controls before adding the new one,
				// so replacing it never leaves two override children.
				if (null != _queryOverrides)
					Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (null != _queryOverrides)
					Controls.Add(_queryOverrides);
			}
		}

		/// <summary>
		/// Add the query overrides to the page
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			// Puts the override among the child controls before the base adds its own property
			// controls.
			if (null != QueryOverrides)
				this.Controls.Add(QueryOverrides);
			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// Default query
		/// </summary>
		protected virtual CommunityServer.Components.PostCategoryQuery GetPostCategoryQuery()
		{
			return new CommunityServer.Components.PostCategoryQuery();
		}

		/// <summary>
		/// True while the list comes from page context; becomes false once a list is assigned
		/// directly, which stops page changes from discarding it.
		/// </summary>
		private bool _isImplicitDataSource = true;

		/// <summary>
		/// when setting the implicit datasource
		/// </summary>
		public override Object DataSource
		{
			get
			{
				// A null cache means the list has not been built yet, or was reset by assigning
				// null.
				if (null == _postCategories)
				{
					CSControlUtility.Instance().GetCurrentCSContext(Page);
					CommunityServer.Components.PostCategoryQuery query = GetPostCategoryQuery();
					// Section categories are the default; post categories are used only when no
					// override fixes the type and a current post exists.
					PostCategoryQueryType queryType = PostCategoryQueryType.ForSection;

					//am I in context of post or section
					PostCategory pc = CSControlUtility.Instance().GetCurrentPostCategory(this);
					// Inside a category page, the query is scoped to that category as parent;
					// overrides applied afterwards can still change it.
					if (null != pc)
						query.ParentCategoryID = pc.CategoryID;

					if (null != QueryOverrides && QueryOverrides.IsQueryTypeSet)
						queryType = QueryOverrides.QueryType;
					else if (null != CSControlUtility.Instance().GetCurrentPost(this))
						queryType = PostCategoryQueryType.ForPost;

					if (null != QueryOverrides)
						QueryOverrides.ApplyQueryOverrides(query);

					List<PostCategory> tmpPostCategories = null;

					switch (queryType)
					{
						case PostCategoryQueryType.ForPost:
							tmpPostCategories = GetPostCategoriesForCurrentPost();
							break;
						default:
							// Passes the parent ID; the whole blog's categories are returned, and
							// narrowing happens in the Filter call below.
							tmpPostCategories = GetPostCategoriesForCurrentSection(query.ParentCategoryID);
							break;
					}

					if (null != tmpPostCategories)
					{
						int totalRecords = 0;

						// Filter applies the query, including paging, and reports the record count
						// through totalRecords for the pager.
						_postCategories = PostCategories.Filter(tmpPostCategories, query, ref totalRecords);

						if (null != QueryOverrides && null != QueryOverrides.Pager)
						{
							QueryOverrides.Pager.PageIndex = query.PageIndex;
							QueryOverrides.Pager.PageSize = query.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							// The handler is subscribed here so a page change resets an implicit
							// list and forces a rebuild at the new index.
							QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
							QueryOverrides.Pager.DataBind();
						}
					}
					else if (null != QueryOverrides && null != QueryOverrides.Pager)
					{
						// With no post or blog in context, the pager is still bound but shows zero
						// records, while the list stays null.
						QueryOverrides.Pager.TotalRecords = 0;
						QueryOverrides.Pager.DataBind();
					}

				}
				return _postCategories;
			}
			set
			{
				// Only List<PostCategory> is accepted; any other non-null value throws
				// InvalidCastException.
				if (value is List<PostCategory>)
				{
					_postCategories = value as List<PostCategory>;
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Null reverts to context-driven building and drops the cached list.
					_postCategories = null;
					_isImplicitDataSource = true;				
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
					throw (new InvalidCastException("DataSource must be a valid List<PostCategory> object"));
			}
		}

		public override void FlagForDataBinding()
		{
			// Going through the setter marks the source implicit again and clears the cache before
			// base rebinding.
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An explicitly assigned list is kept as is across page changes.
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}

		/// <summary>
		/// Get the post categories for the current post
		/// </summary>
		protected virtual List<PostCategory> GetPostCategoriesForCurrentPost()
		{
			WeblogPost post = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
			if (null != post)
			{
				List<PostCategory> postCategories = new List<PostCategory>();
				// Each tag is resolved to a category within the post's section; tags whose
				// category is not found are skipped. A post with no tags gives an empty list
				// rather than null.
				foreach (CategoryTag cattg in WeblogPosts.GetCategoryTags(post))
				{
					PostCategory pc = PostCategories.GetCategory(cattg.CategoryID, post.SectionID);
					if (null != pc)
						postCategories.Add(pc);
				}
				return postCategories;
			}
			return null;
		}

		/// <summary>
		/// Get the post categories for the current section
		/// </summary>
		protected virtual List<PostCategory> GetPostCategoriesForCurrentSection(int parentCategoryID)
		{
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
			// Returns null when there is no current blog, which the DataSource getter treats as
			// zero records.
			if (null != blog)
				return PostCategories.GetCategories(blog.SectionID);
			return null;
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not PostCategory render nothing; each category renders as a link to
			// its category page, showing its name.
			PostCategory pc = dataItemContainer.DataItem as PostCategory;
			if (null != pc)
			{
				PostCategoryData pcd = new PostCategoryData();
				pcd.DataSource = pc;
				pcd.Text = pc.Name;
				pcd.LinkTo = PostCategoryLinkTo.CategoryPage;
				listItem.Controls.Add(pcd);
			}
		}
	}
}
