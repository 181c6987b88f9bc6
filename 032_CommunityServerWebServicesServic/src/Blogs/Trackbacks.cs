using System.Collections.Generic;
using System.Linq;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.WebServices.Services.Membership;

namespace CommunityServer.WebServices.Services.Blogs
{
  public class Trackbacks
  {
    public static BlogThreadQuery QueryToThreadQuery(TrackbackQuerySerialized query)
    {
      BlogThreadQuery blogQuery = BlogPosts.QueryToThreadQuery(query);
      
      //we need to switch things around. 
      blogQuery.BlogPostType = BlogPostType.Trackback;

      if (query.PostId != null)
      {
        blogQuery.ParentID = query.PostId.Value;
        //Need to change things around a little bit because the
        //base controller will automatically load the ID that is passed in and it 
        //effectively interprets that as being a post ID and NOT a parent ID
        //
        //So, we want to set the post id to -1 to make sure we don't inadvertently load one of 
        //the trackbacks directly
        blogQuery.PostID = -1;
      }
        
      if (query.Ids != null)
      {
        if (query.Ids.Length == 1)
        {
          blogQuery.PostID = query.Ids[0];
        }
        
        if (query.Ids.Length > 1)
        {
          blogQuery.MultiplePostIDs = query.Ids;
        }
      }
      
      return blogQuery;
    }

    public static TrackbackSerialized GetTrackback(WeblogPost csWeblogPost)
    {
      ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
      TrackbackSerialized post = new TrackbackSerialized();
      post = (TrackbackSerialized)BlogPosts.GetPost(csWeblogPost, post, true);

      if (csWeblogPost.PostID > 0)
      {
        post.Endpoint = urls.BlogTrackbackUrl(csWeblogPost.SectionID, csWeblogPost.ParentID, csWeblogPost.PostID);
      }

      if (csWeblogPost.ParentID > 0)
      {
        post.PostInfo = new PostInfoSerialized();
        post.PostInfo.Id = csWeblogPost.ParentID;
        post.PostInfo.Endpoint = urls.BlogPostUrl(csWeblogPost.SectionID, csWeblogPost.ParentID);
      }

      return post;
    }

    public static TrackbackListSerialized GetTrackbacks(List<string> queryOptions)
    {
      TrackbackQuerySerialized query = new TrackbackQuerySerialized(queryOptions);

      BlogThreadQuery blogQuery = QueryToThreadQuery(query);

      ThreadSet trackbacks = WeblogPosts.GetBlogThreads(blogQuery, true);

      TrackbackListSerialized blogTrackbacks = new TrackbackListSerialized();
      blogTrackbacks.TotalCount = trackbacks.TotalRecords;
      blogTrackbacks.PageIndex = blogQuery.PageIndex;
      blogTrackbacks.PageSize = blogQuery.PageSize;

      List<TrackbackSerialized> trackbackItems = new List<TrackbackSerialized>();
      foreach (WeblogPost trackback in trackbacks.Threads)
      {
        trackbackItems.Add(GetTrackback(trackback));
      }
      blogTrackbacks.Items = trackbackItems.ToArray();

      return blogTrackbacks;
    }
 

  }
}
