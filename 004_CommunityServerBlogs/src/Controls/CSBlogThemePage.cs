/*
 * Base page for blog theme pages that turns the current request into a BlogThreadQuery and binds
 * its results. GetCurrentThreadQuery chooses a single-blog, hub or aggregate query, then fills in
 * paging, tags and a thread type taken from the rewritten URL name. Day and month filters come
 * from the Y, M and D query-string values. BindData runs the query, fills a repeater, sets up the
 * pager and sets a title chosen from the thread type.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;

using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	public class CSBlogThemePage : CSThemePageBase
	{
		/// <summary>
		/// Filled on the first read of WeblogConfiguration and reused for the life of the page.
		/// </summary>
		private WeblogConfiguration _weblogConfiguration = null;
		private string[] _filterTags = null;

		public Weblog CurrentWeblog
		{
			get
			{
				return CurrentSection as Weblog;
			}
		}

		public WeblogPost CurrentWeblogPost
		{
			get
			{
				return CurrentPost as WeblogPost;
			}
		}

		public override ApplicationType CurrentApplicationType
		{
			get
			{
				return ApplicationType.Weblog;
			}
		}

		public string GetPostUrl(WeblogPost post)
		{
			// External posts link to their own title URL instead of a blog post page.
			if (post.IsExternal)
				return post.TitleUrl;

			return BlogUrls.Instance().Post(post);
		}

		public ThemeConfigurationData ThemeConfig
		{
			get { return CurrentCSContext.GetCurrent<ThemeConfigurationData>(); }
		}

		public WeblogConfiguration WeblogConfiguration
		{
			get
			{
				if( _weblogConfiguration == null )
					_weblogConfiguration = WeblogConfiguration.Instance();
				return _weblogConfiguration;
			}
		}

		protected System.DateTime GetDate()
		{
			// Missing parts default to 2000, January and the first, so ?Y=2008&M=3 gives 1 March
			// 2008.
			int year = this.Context.Request.QueryString["Y"] != null ? int.Parse(this.Context.Request.QueryString["Y"]) : 2000;
			int month = this.Context.Request.QueryString["M"] != null ? int.Parse(this.Context.Request.QueryString["M"]) : 1;
			int day = this.Context.Request.QueryString["D"] != null ? int.Parse(this.Context.Request.QueryString["D"]) : 1;
			return new System.DateTime(year, month, day);
		}

		public virtual bool TruncateQueryPosts
		{
			// True on every rewritten URL except the blog application listing.
			get { return CurrentCSContext.RewrittenUrlName != "weblogs.weblogapplication"; }
		}

		protected virtual int QueryPageSize
		{
			get
			{
				// Uses a page size stored in view state and falls back to the configured
				// individual post count.
				return (int)(ViewState["PageSize"] ?? WeblogConfiguration.Instance().IndividualPostCount);
			}
		}

		protected virtual bool QueryLogicallyOrTags
		{
			get { return (bool)(ViewState["LogicallyOrTags"] ?? false); }
			set { ViewState["LogicallyOrTags"] = value; }
		}

		protected virtual string[] QueryFilterTags
		{
			// A value set through the setter takes precedence over the tags from the request
			// context.
			get { return _filterTags ?? CurrentCSContext.Tags; }
			set { _filterTags = value; }
		}

		protected virtual BlogThreadType QueryBlogThreadType
		{
			get
			{
				string key = CurrentCSContext.RewrittenUrlName;

				if( string.IsNullOrEmpty( key ) )
					return BlogThreadType.Recent;

				// Lower-casing makes the match case-insensitive. Names not listed, as well as null
				// or empty ones, give Recent.
				key = key.ToLower();

				switch( key )
				{
					case "weblogs.weblogday": return BlogThreadType.Day;
					case "weblogs.weblogmonth": return BlogThreadType.Month;
					case "weblogs.weblogpostcategory": return BlogThreadType.Category;
					case "weblogs.weblogarticlecategory": return BlogThreadType.Category;
					case "weblogs.weblogposttags": return BlogThreadType.Tags;
					case "weblogs.weblogpostalltags": return BlogThreadType.Tags;
					case "weblogs.weblogapplication": return BlogThreadType.Recent;
				}

				return BlogThreadType.Recent;
			}
		}

		protected virtual string GetTitleByQuery(BlogThreadQuery query)
		{
			switch( query.BlogThreadType )
			{
				case BlogThreadType.Day: return query.DateFilter.ToLongDateString() + " - " + CommunityServer.Components.ResourceManager.GetString("Weblog_EntryList_Posts");
				case BlogThreadType.Month: return query.DateFilter.ToString("MMMM yyyy") + " - " + CommunityServer.Components.ResourceManager.GetString("Weblog_EntryList_Posts");
				// With tags a and b the title becomes "Tags a,b".
				case BlogThreadType.Tags: if( query.Tags != null && query.Tags.Length > 0 ) return "Tags " + string.Join( ",", query.Tags ); return "Tags";
				case BlogThreadType.Category:
					if( CurrentPostCategory != null )
						return CurrentPostCategory.Name;
					else
						return "Category";
			}

			return string.Empty;
		}

		protected virtual void BindData(System.Web.UI.WebControls.Repeater repeater, IText titleControl, IPager pager)
		{
			BindData( repeater, titleControl, pager, (BlogThreadQuery)this.GetCurrentThreadQuery() );
		}

		protected virtual void BindData(System.Web.UI.WebControls.Repeater repeater, IText titleControl, IPager pager, BlogThreadQuery query)
		{
			ThreadSet set = WeblogPosts.GetBlogThreads(query, true, false);
			List<WeblogPost> posts = new List<WeblogPost>();
			foreach (WeblogPost post in set.Threads)
				posts.Add(post);
			repeater.DataSource = posts;
			repeater.DataBind();
			if (pager != null)
			{
				// With a page size of int.MaxValue the pager is hidden. Otherwise it receives the
				// query's page index and size and the total count from the thread set.
				if( query.PageSize == int.MaxValue )
					pager.Visible = false;
				else
				{
					pager.PageIndex = query.PageIndex;
					pager.PageSize = query.PageSize;
					pager.TotalRecords = set.TotalRecords;
				}
			}

			SetTitle(GetTitleByQuery(query), titleControl);
		}

		public override void SetTitle( string title, IText titleControl, bool includeSiteName )
		{
			// The title control changes only for a non-empty title, but the page title is passed
			// on in every case.
			if( !string.IsNullOrEmpty( title ) )
			{
				if( titleControl != null )
					titleControl.Text = title;
			}

			CSControlUtility.Instance().SetTitle( title, true, includeSiteName, this );
		}

		public override ThreadQuery GetCurrentThreadQuery()
		{
			BlogThreadQuery query = null;
			if( CurrentWeblog != null )
			{
				query = BlogThreadQuery.CreateNewSingleBlogQuery( CurrentWeblog.SectionID );
				query.PostConfig = BlogPostConfig.IsAggregated;
			}
			else if( CurrentHub != null )
				query = BlogThreadQuery.CreateNewSingleBlogQuery( int.MaxValue );
			else
				query = BlogThreadQuery.CreateNewAggregateQuery();

			query.BlogPostType = BlogPostType.Post;
			query.BlogThreadType = QueryBlogThreadType;
			query.SortOrder = SortOrder.Descending;
			query.PageIndex = CurrentCSContext.PageIndex;
			query.PageSize = QueryPageSize;
			query.IncludeCategories = true;

			// Tag filtering and its and/or mode are set only when there are tags to filter by.
			if( QueryFilterTags != null && QueryFilterTags.Length > 0 )
			{
				query.Tags = QueryFilterTags;
				query.LogicallyOrTags = QueryLogicallyOrTags;
			}

			switch( query.BlogThreadType )
			{
				case BlogThreadType.Category:
					query.CategoryID = CurrentCSContext.GetIntFromQueryString( "CategoryID", -1 );
					// Category and tag listings include articles as well as posts, while other
					// listings keep posts only.
					query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
					break;
				case BlogThreadType.Year:
				case BlogThreadType.Month:
				case BlogThreadType.Day:
					// Year, month and day listings all read their date from the query string
					// through GetDate.
					query.DateFilter = GetDate();
					break;
				case BlogThreadType.Tags:
					query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
					break;
			}

			return query;
		}
	}

}
