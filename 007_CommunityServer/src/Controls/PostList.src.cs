/*
 * Lists posts taken from a user's favorites, paged in memory. The DataSource getter builds the
 * list once, according to the QueryOverrides query type, cuts one page from it with Filter and
 * configures any pager. A page change clears an implicitly built list so the next read rebuilds
 * it, while an explicitly assigned list is used as is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PostList : PreTemplatedListBase
	{
		
		private PostQueryWithType _queryOverrides = null;
		[Description("Overrides from the default implicit query"), DefaultValue((string)null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual PostQueryWithType QueryOverrides
		{
			get
			{
				return _queryOverrides;
			}
			set
			{
				// Replacing the overrides swaps the old child control for the new one.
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

			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);
			base.AddPropertyControls (dataBinding);
		}

		private bool _isImplicitDataSource = true;
		private List<Post> _posts = null;
		public override object DataSource
		{
			get
			{
				if (_posts == null)
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
				
					PostQueryType queryType = PostQueryType.Default;
					if (this.QueryOverrides != null)
						queryType = QueryOverrides.QueryType;
				
					List<Post> postList = null;
					switch (queryType)
					{
						// Either the signed-in user's favorites, or those of the user in the page
						// context; the latter are shown only if that user shares post favorites in
						// the FavoritesShared bit flags. Otherwise, and for any other query type,
						// the list is empty.
						case PostQueryType.AccessingUserFavorites:
							postList = Favorites.GetPosts(context.User.UserID);
							break;
						case PostQueryType.CurrentUserFavorites:
							User user = CSControlUtility.Instance().GetCurrentUser(this);
							if (user != null && (user.FavoritesShared & (int)FavoriteType.Post) == (int)FavoriteType.Post)
								postList = Favorites.GetPosts(user.UserID);
							else
								postList = new List<Post>();
							break;
						default:
							postList = new List<Post>();
							break;
					}
					// Counted before paging, so the pager sees the full record count.
					int totalResults = postList.Count;

					if (this.QueryOverrides != null)
						_posts = Filter(postList, QueryOverrides.PageSize, QueryOverrides.PageIndex);
					else
						_posts = Filter(postList, 15, 0);

					if (this.QueryOverrides != null && this.QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
						QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
						QueryOverrides.Pager.TotalRecords = totalResults;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				
				return _posts;
			}
			set
			{
				if (value is List<Post>)
				{
					_posts = value as List<Post>;
					// A list assigned here is not rebuilt when the page changes.
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_posts = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<Post> object");
				}
			}
		}
		 

        public override void FlagForDataBinding()
        {
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}
		
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
			Post post = dataItemContainer.DataItem as Post;
			if (post != null)
			{
				PostData data = new PostData();
				data.DataSource = post;
				data.Text = post.Subject;
				data.LinkTo = PostLinkTo.ViewPost;
				listItem.Controls.Add(data);
			}
		}

		/// <summary>
		/// Returns one page, or the whole list when pageSize is not positive or the list already
		/// fits. For 40 posts with pageSize 15 and pageIndex 2, start is 30 and count is trimmed to
		/// 10, giving posts 30 to 39. A start past the end falls back to the first page, while a
		/// start exactly at the end, such as 30 posts at index 2, gives an empty page.
		/// </summary>
		public List<Post> Filter(List<Post> postsToFilter, int pageSize, int pageIndex)
		{
			if(postsToFilter == null)
				return new List<Post>();
			
			if(pageSize > 0 && postsToFilter.Count > pageSize)
			{
				int start = pageSize * pageIndex;
				if(start > postsToFilter.Count) { start = 0; }
				
				int count = pageSize;
				if(start + pageSize > postsToFilter.Count)
					count = postsToFilter.Count - start;

				postsToFilter = postsToFilter.GetRange(start, count);
			}
			
			return postsToFilter;
		}

    }

}
