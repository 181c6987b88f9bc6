using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>Which posts a blog query lists by their publish state.</summary>
	public enum BlogPostPublishedFilter
	{
		/// <summary>Published posts; unpublished ones too for users who may post to the blog.</summary>
		DefaultFilter = 0,
		PublishedPostsOnly = 1,
		UnpublishedPostsOnly = 2,
		All = 3,
		AllPublished = PublishedPostsOnly,
		UnFilteredResults = All
	}

	/// <summary>
	/// A thread query of the Weblog application: what kind of entries (BlogPostType), which slice
	/// of the blog (BlogThreadType with DateFilter / category / tags), the post options they must
	/// have (PostConfig), publish state, order, and for aggregate lists which blogs take part.
	/// </summary>
	public class BlogThreadQuery : ThreadQuery
	{
		public BlogPostType BlogPostType = BlogPostType.Post;
		public BlogThreadType BlogThreadType = BlogThreadType.Recent;
		public BlogPostConfig PostConfig = BlogPostConfig.Empty;
		public BlogPostPublishedFilter PublishedFilter = BlogPostPublishedFilter.DefaultFilter;
		public BlogThreadSortBy SortBy = BlogThreadSortBy.PublishedDate;
		public BlogMirrorDisplayType BlogMirrorDisplayType = BlogMirrorDisplayType.Full;

		/// <summary>The query spans all blogs (aggregate lists and feeds), not one blog.</summary>
		public bool IsAggregate = false;

		/// <summary>The blogs (several) or the group whose posts are wanted, as the web services (032) ask.</summary>
		public System.Collections.Generic.List<int> FilterBySectionList;
		public int HubSectionID = -1;

		/// <summary>Recent posts and articles of one blog.</summary>
		public static BlogThreadQuery CreateNewSingleBlogQuery(int sectionID)
		{
			BlogThreadQuery query = new BlogThreadQuery();
			query.SectionID = sectionID;
			query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
			query.BlogThreadType = BlogThreadType.Recent;
			return query;
		}

		/// <summary>Recent aggregated posts of all blogs.</summary>
		public static BlogThreadQuery CreateNewAggregateQuery()
		{
			BlogThreadQuery query = new BlogThreadQuery();
			query.IsAggregate = true;
			query.BlogPostType = BlogPostType.Post;
			query.BlogThreadType = BlogThreadType.Recent;
			query.PostConfig = BlogPostConfig.IsAggregated;
			return query;
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Weblog; }
		}

		public override string Key(int settingsID, ApplicationType applicationType)
		{
			return string.Format("{0}-BPT:{1}-BTT:{2}-PC:{3}-PF:{4}-SB:{5}-MD:{6}-AG:{7}", base.Key(settingsID, applicationType),
				(int)BlogPostType, BlogThreadType, (int)PostConfig, PublishedFilter, SortBy, BlogMirrorDisplayType, IsAggregate);
		}
	}
}
