using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The RSS feed of one blog (the RSS counterpart of WeblogAtomHandler): its recent aggregated
	/// posts, written by WeblogRssWriter; a blog with an external feed url sends readers there.
	/// </summary>
	public class WeblogRssHandler : BaseWeblogSyndicationHandler
	{
		protected override string CacheKey
		{
			get { return string.Format("Weblog:{0}:IndividualRss:IsAdministrator:{1}", CurrentWeblog.SectionID, ApplicationSet.Applications[ApplicationType.Weblog].IsApplicationAdministrator()); }
		}

		protected override void ProcessFeed()
		{
			if (!Globals.IsNullorEmpty(CurrentWeblog.ExternalFeedUrl) && Context.Request.QueryString["private"] == null)
			{
				Context.Response.RedirectLocation = CurrentWeblog.ExternalFeedUrl;
				Context.Response.StatusCode = 301;
				Context.Response.End();
			}

			base.ProcessFeed();
		}

		protected override CachedFeed BuildFeed()
		{
			BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(CurrentWeblog.SectionID);
			query.BlogPostType = BlogPostType.Post;
			query.PageIndex = 0;
			query.PageSize = BlogConfig.IndividualPostCount;
			query.PostConfig = BlogPostConfig.IsAggregated;
			query.FirstPageOnly = false;

			ThreadSet ts = WeblogPosts.GetBlogThreads(query, true);
			WeblogRssWriter writer = new WeblogRssWriter(ts.Threads, CurrentWeblog, BaseUrl);

			DateTime lastModified = ts.Threads.Count > 0 ? ts.Threads[0].PostDate : DateTime.Now;
			return new CachedFeed(lastModified, null, writer.GetXml());
		}
	}
}
