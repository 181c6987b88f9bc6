using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A list for displaying the categories related to the current <see cref="PostThreadType"/> control.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This control will pull the <see cref="PostCategory"/> list from the context via
	/// <see cref="CSControlUtility.Instance().GetCurrentPostCategory"/>, so it depends on another object being present
	/// to define how to show the category list.
	/// </para>
	/// <para>
	/// The default templates are:
	/// <code>
    /// <![CDATA[
	/// <csuc:PostCategoryList id="List" runat="Server">
	///     <HeaderTemplate><ul class="linked-resource-list category-list"></HeaderTemplate>
	///     <ItemTemplate><li><a href="<%# GetUrl() %>"><%# Eval("Name") %></a></li></ItemTemplate>
	///     <FooterTemplate></ul></FooterTemplate>
	///     <EmptyListTemplate><p>No categories found.</p></EmptyListTemplate>
	/// </csuc:PostCategoryList>
    /// ]]>
	/// </code>
	/// </para>
	/// </remarks>
	public abstract class PostCategoryList : PreTemplatedListBase
	{
		private PostCategoryQuery _queryOverrides;
		private bool _isImplicitDataSource = true;
		List<PostCategory> _postCategories;

		/// <summary>
		/// Gets the post categories for current post.
		/// </summary>
		/// <returns></returns>
		protected abstract List<PostCategory> GetPostCategoriesForCurrentPost();

		/// <summary>
		/// Gets the post categories for current section.
		/// </summary>
		/// <param name="parentCategoryID">The parent category ID.</param>
		/// <returns></returns>
		protected abstract List<PostCategory> GetPostCategoriesForCurrentSection(int parentCategoryID);

		/// <summary>
		/// Gets or sets the <see cref="CommunityServer.Controls.PostCategoryQuery"/> object to
		/// perform overrides on the implicit search.
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		Description("Overrides from the default implicit query"),
		DefaultValue(null)
		]
		public virtual PostCategoryQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);

				_queryOverrides = value;
				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

		/// <summary>
		/// Adds unbound child controls to this control and all its ancestors to the control hierarchy.
		/// </summary>
		/// <param name="dataBinding">if set to <c>true</c> the control is about to be databound.</param>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// Gets the post category query.
		/// </summary>
		/// <returns></returns>
		protected virtual CommunityServer.Components.PostCategoryQuery GetPostCategoryQuery()
		{
			return new CommunityServer.Components.PostCategoryQuery();
		}

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{				
				if (_postCategories == null)
				{
					CSControlUtility.Instance().GetCurrentCSContext(Page);


					// prepare a default query
					CommunityServer.Components.PostCategoryQuery query = GetPostCategoryQuery();
					PostCategoryQueryType queryType = PostCategoryQueryType.ForSection;

					// switch to a ForPost scenario if possible to support
					// relative lists
					PostCategory currentCategory = CSControlUtility.Instance().GetCurrentPostCategory(this);
					if (currentCategory != null)
						query.ParentCategoryID = currentCategory.CategoryID;

					if (QueryOverrides != null && QueryOverrides.IsQueryTypeSet)
						queryType = QueryOverrides.QueryType;
					else
					{
						Post post = CSControlUtility.Instance().GetCurrentPost(this);
						if (post != null)
							queryType = PostCategoryQueryType.ForPost;
					}

					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					List<PostCategory> totalItems = null;
					// execute the query, get the full count
					switch (queryType)
					{
						case PostCategoryQueryType.ForPost:
							totalItems = GetPostCategoriesForCurrentPost();
							break;
						case PostCategoryQueryType.ForSection:
							totalItems = GetPostCategoriesForCurrentSection(query.ParentCategoryID);
							break;
					}

					if (totalItems != null)
					{
						// filter by the query
						int totalRecords = 0;
						_postCategories = PostCategories.Filter(totalItems, query, ref totalRecords);

						// data bind the pager, if it's there
						if (QueryOverrides != null && QueryOverrides.Pager != null)
						{
							QueryOverrides.Pager.PageIndex = query.PageIndex;
							QueryOverrides.Pager.PageSize = query.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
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
			set
			{
				if (value is List<PostCategory>)
				{
					_postCategories = value as List<PostCategory>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_postCategories = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<PostCategory> object");
				}
			}
		}

		/// <summary>
		/// Flags the control for data binding.
		/// </summary>
		public override void FlagForDataBinding()
		{
			DataSource = null;
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Called when a page index changed internally inside the control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="CommunityServer.Components.PagerEventArgs"/> instance containing the event data.</param>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}
	}
}
