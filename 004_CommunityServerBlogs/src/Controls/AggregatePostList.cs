/*
 * Lists aggregated blog posts for the whole site, one group or one section, with an optional date
 * filter, paging, scoring and RSS autodiscovery. AttachChildControls finds the "Posts" list and
 * the "title" literal. OnLoad then sets the page title and users-online location, builds a
 * BlogThreadQuery from properties, query-string values and the weblog configuration, and binds
 * either scored or plain results to the list together with the paging figures it needs.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// A weblog aggregate view control
	/// </summary>
	public class AggregatePostList : WeblogBaseTemplatedWebControl
	{
		/// <summary>
		/// -1 means the configured AggregatePostCount is used as the page size.
		/// </summary>
		int pageSize = -1;
		bool pageOnPostBackOnly;
		private bool _enablePager = true;
		bool includeCategories;
		bool includeAutodiscovery;
		bool scorePosts;
		bool showCommentCount = true;

		/// <summary>
		/// -2 means not yet resolved: the first read takes GroupID from the query string with -1 as
		/// the default, and -1 means no group. A value set in code replaces both.
		/// </summary>
		private int _groupID = -2;
		public int GroupID
		{
			get 
			{ 
				if(_groupID == -2)
					_groupID = CommunityServer.Components.Globals.SafeInt(Context.Request.QueryString["GroupID"], -1);
				return _groupID;
			}
			set
			{
				_groupID = value;
			}
		}
        
		/// <summary>
		/// Same lazy scheme as GroupID, for the SectionID query-string value.
		/// </summary>
		private int _sectionID = -2;
		public int SectionID
		{
			get 
			{ 
				if(_sectionID == -2)
					_sectionID = CommunityServer.Components.Globals.SafeInt(Context.Request.QueryString["SectionID"], -1);
				return _sectionID;
			}
			set
			{
				_sectionID = value;
			}
		}

        string applicationKey;

		private BlogThreadSortBy sortBy;

		AggregateList posts;
		Literal title;

		public AggregatePostList()
		{
		}

		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}

		public bool PageOnPostBackOnly
		{
			get { return pageOnPostBackOnly; }
			set { pageOnPostBackOnly = value; }
		}

		public string ApplicationKey
		{
			get { return applicationKey; }
			set { applicationKey = value; }
		}

		/// <summary>
		/// Whether or not to page the listed posts
		/// </summary>
		public bool EnablePaging
		{
			get { return _enablePager; }
			set { _enablePager = value; }
		}
		
		private BlogMirrorDisplayType _MirrorDisplayType;
		public BlogMirrorDisplayType MirrorDisplayType
		{
			get { return _MirrorDisplayType; }
			set { _MirrorDisplayType = value; }
		}

        
		/// <summary>
		/// Whether or not to include a set of links to categories (tags) with aggregation views
		/// </summary>
		public bool IncludeCategories
		{
			get { return includeCategories; }
			set { includeCategories = value; }
		}
		/// <summary>
		/// Whether or not to list scored posts when scoring is enabled
		/// </summary>
		public bool ScorePosts
		{
			get { return scorePosts; }
			set { scorePosts = value; }
		}

		/// <summary>
		/// Whether or not to include autodiscovery links within the head
		/// </summary>
		public bool IncludeAutodiscovery
		{
			get { return includeAutodiscovery; }
			set { includeAutodiscovery = value; }
		}

		public bool ShowCommentCount
		{
			get { return showCommentCount; }
			set { showCommentCount = value; }
		}

		public BlogThreadSortBy SortBy
		{
			get { return sortBy; }
			set { sortBy = value; }
		}

		protected override void AttachChildControls()
		{
			posts = FindControl("Posts") as AggregateList;
			title = this.FindControl("title") as Literal;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// OnLoad may run before the child controls exist, so this makes sure posts and title
			// are found first.
			EnsureChildControls();

			CSContext csContext = CSContext.Current;
			
			WeblogConfiguration config = WeblogConfiguration.Instance();

			if (posts != null)
				posts.ShowCommentCount = ShowCommentCount;



			if (EnableTitle)
			{
				// A group that cannot be found sets neither a title nor a location; for a found
				// group, users online see its name only when the group is public.
				if (this.GroupID > -1)
				{
					CommunityServer.Components.Group g = WeblogGroups.GetWeblogGroup(GroupID, true, false, false);
					if (g != null)
					{
						CommunityServer.Controls.Head.AddSiteNameTitle(g.Name, Context);
						if (WeblogGroups.IsPublic(GroupID))
							CommunityServer.Components.UsersOnline.SetLocation(g.Name, csContext.RawUrl);
						else
							CommunityServer.Components.UsersOnline.PrivateLocation();
					}
				}
				else
				{
					CommunityServer.Controls.Head.AddSiteNameTitle("Blogs", Context);
					CommunityServer.Components.UsersOnline.SetLocation("Viewing Blogs", csContext.RawUrl);
				}
			}

			string strTitle = "";
				
			if (this.GroupID > -1)
			{
				CommunityServer.Components.Group g = WeblogGroups.GetWeblogGroup(GroupID, true, false, false);
				if (g != null)
					strTitle = string.Format(ResourceManager.GetString("LatestPostsTo"), g.Name);
			}
			else
			{
				strTitle = ResourceManager.GetString("LatestPosts");
			}

			if (title != null)
				title.Text = strTitle;

			if (posts != null)
			{
				// Missing or non-numeric d, m and y values become -1 and fail the range test
				// below, so no date filter is set.
				int day = CommunityServer.Components.Globals.SafeInt(Context.Request.QueryString["d"], -1);
				int month = CommunityServer.Components.Globals.SafeInt(Context.Request.QueryString["m"], -1);
				int year = CommunityServer.Components.Globals.SafeInt(Context.Request.QueryString["y"], -1);

				BlogThreadQuery query = BlogThreadQuery.CreateNewAggregateQuery();
				if(GroupID > -1)
					query.GroupID = GroupID;
                
				if(SectionID > -1)
					query.SectionID = SectionID;

				// The range test cannot rule out dates such as y=2021, m=2, d=31, which pass it
				// but make the DateTime constructor throw; the empty catch then leaves the query
				// without a date filter.
				if(month > 0 && month < 13 && day > 0 && day < 32 && year > DateTime.MinValue.Year && year <= DateTime.MaxValue.Year)
				{
					try
					{
						query.DateFilter = new DateTime(year, month, day);
					}
					catch{}
				}

				query.BlogPostType = BlogPostType.Post;
				
				// Assigned after the query-string SectionID, so a configured ApplicationKey
				// overrides it.
				if(!Globals.IsNullorEmpty(ApplicationKey))
				{
					Weblog weblog = Weblogs.GetWeblog(ApplicationKey);
					query.SectionID = weblog.SectionID;
				}
				
				// With PageOnPostBackOnly set, the first request always shows page 0 and only
				// postbacks use the context page index.
				query.PageIndex = PageOnPostBackOnly && !Page.IsPostBack ? 0 : csContext.PageIndex;
				query.PageSize = PageSize == -1 ? config.AggregatePostCount : PageSize;
				query.SortBy = sortBy;
				query.PostConfig = BlogPostConfig.IsAggregated | BlogPostConfig.IsCommunityAggregated;
				query.BlogMirrorDisplayType = MirrorDisplayType;
				if (config.HasAggregateTags)
				{
					query.Tags = config.DefaultAggregateTags;
					// Default aggregate tags are matched with OR, so a post needs just one of
					// them.
					query.LogicallyOrTags = true;
				}

				// Both this control's ScorePosts and scoring in the configuration must be on; the
				// scored list then supplies its own page size and index, while the plain path
				// passes on the query's values.
				if (ScorePosts && config.ScorePosts)
				{
					ScoredPostList list = WeblogPosts.GetScoredBlogThreads(query, true);
					posts.TotalRecords = list.TotalRecords;
					posts.PageSize = list.PageSize;
					posts.DataSource = list.Posts;
					posts.PageIndex = list.PageIndex;
				}
				else
				{
					ThreadSet threads = WeblogPosts.GetBlogThreads(query, true, true);
					posts.TotalRecords = threads.TotalRecords;
					posts.PageSize = query.PageSize;
					posts.DataSource = threads.Threads;
					posts.PageIndex = query.PageIndex;
				}
				posts.EnablePaging = EnablePaging;

				posts.DataBind();

				// The feed link reuses the title computed above and the current GroupID, which may
				// be -1.
				if (IncludeAutodiscovery)
					CommunityServer.Controls.Head.AddRssAutoDiscovery(strTitle, BlogUrls.Instance().GroupRss(GroupID, MirrorDisplayType), Context);
			}
		}

	}
}
