/*
 * Serves group-blog trackbacks as web-service objects. QueryToThreadQuery starts from the general
 * post query built by GroupBlogPosts and narrows it to trackbacks, optionally under a parent post
 * or to given ids. GetTrackback(int) and GetTrackbacks run that query through
 * WeblogPosts.GetBlogThreads and map each WeblogPost with GetTrackback. GetTrackback reuses
 * GroupBlogPosts.GetPost for the shared fields, then sets the trackback endpoint and the
 * parent-post link.
 */
namespace CommunityServer.WebServices.Services.Groups
{
	using System.Collections.Generic;
	using System.Web;
	using System.Web.SessionState;
	using System.Xml.XPath;
	using CommunityServer.WebServices;
	using CommunityServer.Components;
	using CommunityServer.Blogs.Components;
	using CommunityServer.WebServices.Serialization.Blogs;
	using CommunityServer.Controls;
	using CommunityServer.WebServices.Serialization.Groups;

	public class GroupBlogTrackbacks
	{
		#region Public Methods

		public static BlogThreadQuery QueryToThreadQuery (TrackbackQuerySerialized query)
		{
			BlogThreadQuery csQuery = GroupBlogPosts.QueryToThreadQuery (query);

			csQuery.BlogPostType = BlogPostType.Trackback;

			// With a parent post, PostID is set to -1; the Ids step below runs later, so a single
			// id there overrides it.
			if (query.PostId != null)
			{
				csQuery.ParentID = query.PostId.Value;
				csQuery.PostID = -1;
			}

			// Deal with the Post Ids
			if (query.Ids != null)
			{
				// One id filters by PostID, several by MultiplePostIDs; an empty array changes
				// nothing.
				if (query.Ids.Length == 1)
				{
					csQuery.PostID = query.Ids[0];
				}
				if (query.Ids.Length > 1)
				{
					csQuery.MultiplePostIDs = query.Ids;
				}
			}

			return csQuery;
		}

		public static GroupBlogTrackbackSerialized GetTrackback (WeblogPost csWeblogPost)
		{
			Serialization.Common.ServiceUrls urls = new CommunityServer.WebServices.Serialization.Common.ServiceUrls(CSContext.Current.FullSiteUrl);
			GroupBlogTrackbackSerialized wsPost = new GroupBlogTrackbackSerialized();

			// The cast throws InvalidCastException unless GetPost returns a
			// GroupBlogTrackbackSerialized.
			wsPost = (GroupBlogTrackbackSerialized)GroupBlogPosts.GetPost(csWeblogPost, wsPost);
			// Endpoint is overwritten only for a positive post id, using the section's hub section
			// id, which requires Section to be non-null.
			if (csWeblogPost.PostID > 0)
			{
				wsPost.Endpoint = urls.GroupBlogTrackbackUrl (csWeblogPost.Section.HubSectionID, csWeblogPost.ParentID, csWeblogPost.PostID);
			}

			if (csWeblogPost.ParentID > 0)
			{
				wsPost.PostInfo = new CommunityServer.WebServices.Serialization.Common.PostInfoSerialized();
				wsPost.PostInfo.Id = csWeblogPost.ParentID;
				wsPost.PostInfo.Endpoint = urls.GroupBlogPostUrl (csWeblogPost.Section.HubSectionID, csWeblogPost.ParentID);
			}

			return wsPost;
		}

		public static GroupBlogTrackbackSerialized GetTrackback (int id)
		{
			TrackbackQuerySerialized query = new CommunityServer.WebServices.Serialization.Blogs.TrackbackQuerySerialized();
			// A one-element Ids array makes QueryToThreadQuery filter by PostID alone.
			query.Ids = new int[]{id};
			BlogThreadQuery csQuery = QueryToThreadQuery(query);
			ThreadSet threadSet = WeblogPosts.GetBlogThreads(csQuery, true);

			// Only the first thread is mapped; no result gives null.
			foreach(WeblogPost csPost in threadSet.Threads)
			{
				return GetTrackback (csPost);
			}

			return null;
		}

		public static GroupBlogTrackbackListSerialized GetTrackbacks (List<string> queryOptions)
		{
			TrackbackQuerySerialized query = new CommunityServer.WebServices.Serialization.Blogs.TrackbackQuerySerialized(queryOptions);
			BlogThreadQuery csQuery = QueryToThreadQuery(query);
			ThreadSet threadSet = WeblogPosts.GetBlogThreads(csQuery, true);

			GroupBlogTrackbackListSerialized wsTrackbacks = new GroupBlogTrackbackListSerialized();
			// TotalCount is the whole match count, while Items holds just the current page, whose
			// index and size are read back from the converted query.
			wsTrackbacks.TotalCount = threadSet.TotalRecords;
			wsTrackbacks.PageIndex = csQuery.PageIndex;
			wsTrackbacks.PageSize = csQuery.PageSize;

			List<GroupBlogTrackbackSerialized> posts = new List<GroupBlogTrackbackSerialized>();
			foreach(WeblogPost csPost in threadSet.Threads)
			{
				posts.Add (GetTrackback(csPost));
			}
			wsTrackbacks.Items = posts.ToArray();
			return wsTrackbacks;
		}
		#endregion
	}
}
