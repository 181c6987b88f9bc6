/*
 * Maps group blog posts between the community WeblogPost model and the group serialized form used
 * by the web service. Reads go through GetPost, which fills the base fields and then adds
 * endpoints, blog and group info, and the author. GetPosts turns query options into a thread
 * query, loads a page of threads and maps each one. PopulateWeblogPostFromPost goes the other way,
 * copying only the fields the incoming object supplies onto an existing WeblogPost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Groups;
using Valbeto.Common.Components;

namespace CommunityServer.WebServices.Services.Groups
{
  public class GroupBlogPosts
  {
    private GroupBlogPosts() { }

    public static GroupBlogPostSerialized GetPost(WeblogPost wp)
    {
      return GetPost(wp, new GroupBlogPostSerialized());
    }
    /// <summary>
    /// Loads the post by ID with the flags shown, then maps it through the single-argument
    /// overload.
    /// </summary>
    public static GroupBlogPostSerialized GetPost(int postID)
    {
      WeblogPost csPost = WeblogPosts.GetPost(postID, true, false, true);
      return GetPost(csPost);
    }

    public static WeblogPost PopulateWeblogPostFromPost(WeblogPost post, GroupBlogPostSerialized p)
    {
      if (p.Id > 0)
      {
        post.PostID = p.Id;
      }
      if (p.Body != null)
      {
        post.Body = p.Body;
      }
      if (p.Title != null)
      {
        post.Subject = p.Title;
      }
      if (p.Keywords != null)
      {
        post.Categories = p.Keywords;
      }
      // UserTime is set before the date check because the fallback below converts it to server
      // time when no date was supplied.
      post.UserTime = UserTime.CurrentUserTime;
      if (p.Date != null)
      {
        post.PostDate = p.Date.Value;
      }
      else
      {
        post.PostDate = UserTime.ConvertToServerTime(post.UserTime);
      }
      if (p.UserInfo != null)
      {
        post = (WeblogPost)Common.PostsFactory.PopulatePostFromAuthorInfo(post, p.UserInfo);
      }

      if (p.AttachmentInfo != null) post.AttachmentFilename = p.AttachmentInfo.FileName;
      // A group is resolved to its hub, and the post's section becomes that hub's weblog
      // sub-application container.
      if (p.GroupInfo != null)
      {
        Hub hub = Hubs.Components.Hubs.GetHub(p.GroupInfo.Id);
        Section section = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Section;
        post.SectionID = section.SectionID;
      }
      // The config is replaced outright, so every post passing through here is marked as a group
      // blog post and as approved, whatever flags it had before.
      post.PostConfig = BlogPostConfig.IsGroupBlogPost | BlogPostConfig.IsApproved;
      return post;
    }

    public static GroupBlogPostSerialized GetPost(WeblogPost csWeblogPost, GroupBlogPostSerialized post)
    {
      ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

      post = GetBasePost(csWeblogPost, post);

      // Endpoint is only built for a saved post (ID above zero); the rating, comment and trackback
      // links below are built regardless.
      if (csWeblogPost.PostID > 0)
      {
        post.Endpoint = urls.GroupBlogPostUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.PostID);
      }

      //Blog details
      post.BlogInfo = GroupBlogs.GetGroupBlogInfo(csWeblogPost.Section.Hub, new GroupBlogInfoSerialized());

      //Group details
      post.GroupInfo = Groups.GroupsFactory.GetGroupInfo(csWeblogPost.Section.Hub, new GroupInfoSerialized());

      post.Ratings = new EndpointSerialized(urls.GroupBlogPostRatingUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.PostID));
      post.Comments = new EndpointSerialized(urls.GroupBlogCommentsUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.PostID));
      post.Trackbacks = new EndpointSerialized(urls.GroupBlogTrackbacksUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.PostID));
      post.ViewCount = csWeblogPost.Views;

      post.UserInfo = Membership.UsersFactory.GetUserInfo(csWeblogPost.User);

      return post;
    }

    public static GroupBlogPostListSerialized GetPosts(List<string> queryOptions)
    {
      BlogPostQuerySerialized blogQuery = new BlogPostQuerySerialized(queryOptions);
      BlogThreadQuery query = QueryToThreadQuery(blogQuery);
      ThreadSet posts = WeblogPosts.GetBlogThreads(query, true);

      GroupBlogPostListSerialized blogPosts = new GroupBlogPostListSerialized();
      // Paging values come from the thread query, so the response reports the index and size the
      // query actually used.
      blogPosts.TotalCount = posts.TotalRecords;
      blogPosts.PageIndex = query.PageIndex;
      blogPosts.PageSize = query.PageSize;

      List<GroupBlogPostSerialized> postsItems = new List<GroupBlogPostSerialized>();
      foreach (WeblogPost p in posts.Threads)
      {
        postsItems.Add(GetPost(p));
      }
      blogPosts.Items = postsItems.ToArray();

      return blogPosts;
    }

    /// <summary>
    /// Because we map posts from the postID, there is no reason to populate the HubSectionId
    /// </summary>
    private static GroupBlogPostSerialized GetBasePost(WeblogPost csPost, GroupBlogPostSerialized post)
    {
      post.Id = csPost.PostID;
      post.Body = csPost.Body;
      post.RenderedBody = csPost.RenderedBody(PostTarget.ApiPost);
      post.Url = csPost.Uri.ToString();
      post.Title = Globals.HtmlDecode(csPost.Subject);
      post.Date = csPost.PostDate;
      post.Keywords = csPost.Categories;
      if (csPost.HasAttachment)
      {
        post.AttachmentInfo = new AttachmentInfoSerialized();
        post.AttachmentInfo.FileName = csPost.AttachmentFilename;
        post.AttachmentInfo.Endpoint = WebHelper.FullPath(csPost.Attachment.Url);
      }
      return post;
    }

    public static BlogThreadQuery QueryToThreadQuery(BlogPostQuerySerialized query)
    {
      // A single group ID is pulled out and cleared from the query before the shared blog
      // conversion runs, then applied as HubSectionID; for GroupIds [7] the result has
      // HubSectionID 7, while [3, 5] passes both IDs through untouched and groupID stays -1.
      int groupID = -1;
      if (query.GroupIds != null && query.GroupIds.Length == 1)
      {
        groupID = query.GroupIds[0];
        query.GroupIds = null;
      }
      
      BlogThreadQuery blogQuery = Blogs.BlogPosts.QueryToThreadQuery(query);

      // A single ID of zero or less was still cleared from the query above but is not applied
      // here.
      if (groupID > 0)
      {
        blogQuery.HubSectionID = groupID;
      }

      return blogQuery;
    }

    public static PostInfoSerialized GetPostInfo(int groupId, int postId, PostInfoSerialized info)
    {
      ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
      info.Id = postId;
      // Unlike the endpoints built in GetPost, this one is passed through Globals.FullPath.
      info.Endpoint = Globals.FullPath(urls.GroupBlogPostUrl(groupId, postId));
      return info;
    }
  }
}
