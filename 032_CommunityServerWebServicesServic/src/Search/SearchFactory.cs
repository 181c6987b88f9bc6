/*
 * Runs site searches for the web service and converts each hit into a serialized search result.
 * Raw options become an IndexPostQuerySerialized, and GetSearchQuery copies that into the engine's
 * SearchQuery. CSSearch.Search runs the query, and GetIndexPostSerialized maps every returned
 * post. That mapping copies the common fields, then uses the hit's hub section id and application
 * type to attach info objects for the owning blog, gallery, forum, group or page. The result's
 * Endpoint is taken from the post-level info object that was attached.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityServer.WebServices.Serialization.Search;
using CommunityServer.Components;
using System.Security.Authentication;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Services.Forums;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Services.MediaGalleries;
using CommunityServer.WebServices.Services.Groups;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Services.Blogs;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Groups;


namespace CommunityServer.WebServices.Services.Search
{
    public class SearchFactory
    {
        #region Serialize

        /// <summary>
        /// The paging figures are echoed from the parsed query, while TotalCount and SearchDuration
        /// come from the search result.
        /// </summary>
        public static IndexPostListSerialized GetIndexPosts(List<string> options)
        {
            IndexPostQuerySerialized q = new IndexPostQuerySerialized(options);

            SearchQuery query = GetSearchQuery(q);

            SearchResultSet set = CSSearch.Search(query);

            List<IndexPostSerialized> results = new List<IndexPostSerialized>();

            foreach (var r in set.Posts)
            {
                // Each hit is mapped in result order.
                results.Add(GetIndexPostSerialized(r));
            }

            IndexPostListSerialized ipls = new IndexPostListSerialized();

            ipls.Items = results.ToArray();
            ipls.SearchDuration = set.SearchDuration;
            ipls.TotalCount = set.TotalRecords;
            ipls.PageSize = q.PageSize;
            ipls.PageIndex = q.PageIndex;

            return ipls;
        }
        #endregion

        #region Deserialize

        /// <summary>
        /// Maps one index hit. A HubSectionID of 0 marks content outside any group; any other value
        /// is taken as the group's hub id and selects the group branch.
        /// </summary>
        public static IndexPostSerialized GetIndexPostSerialized(IndexPost ip)
        {
            IndexPostSerialized post = new IndexPostSerialized();

            post.ApplicationKey = ip.ApplicationKey;
            post.ApplicationUrl = ip.ApplicationUrl;
            post.BestMatch = ip.BestMatch;
            post.Body = ip.Body;
            post.Name = ip.Name;
            post.Keywords = ip.PostCategories;
            post.PostId = ip.PostID;
            post.PostDate = ip.PostDate;
            // The post type enum is sent as its name string.
            post.PostType = ip.PostType.ToString();
            post.SectionId = ip.SectionID;
            post.SectionName = ip.SectionName;
            post.Title = ip.Title;
            post.Url = ip.Url;
            post.UserName = ip.UserName;
            post.ApplicationType = ip.ApplicationType;

            if (ip.HubSectionID == 0)
            {
                //
                // NON-GROUPS
                //
                switch (ip.ApplicationType)
                {
                    case Components.ApplicationType.Weblog:
                        // For a non-group hit, GroupID is read as the blog group and SectionID as
                        // the blog itself.
                        post.BlogInfo = BlogsFactory.GetBlogInfo(ip.SectionID, new BlogInfoSerialized());
                        post.BlogGroupInfo = BlogGroups.GetBlogGroupInfo(ip.GroupID, new BlogGroupInfoSerialized());
                        post.BlogPostInfo = BlogPosts.GetPostInfo(ip.PostID, new PostInfoSerialized());

                        // The result endpoint is the post's own endpoint, so it depends on
                        // BlogPostInfo being filled just above.
                        post.Endpoint = post.BlogPostInfo.Endpoint;
                        break;
                    case Components.ApplicationType.Gallery:
                        post.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo(ip.SectionID, new CommunityServer.WebServices.Serialization.MediaGalleries.MediaGalleryInfoSerialized());
                        post.MediaGalleryGroupInfo = MediaGalleryGroups.GetMediaGalleryGroupInfo(ip.GroupID, new MediaGalleryGroupInfoSerialized());
                        post.MediaGalleryPostInfo = MediaGalleryPostsFactory.GetPostInfo(ip.PostID, new PostInfoSerialized());

                        post.Endpoint = post.MediaGalleryPostInfo.Endpoint;

                        break;
                    case Components.ApplicationType.Forum:
                        post.ForumInfo = CommunityServer.WebServices.Services.Forums.Forums.GetForumInfo(ip.SectionID, new ForumInfoSerialized());
                        post.ForumGroupInfo = CommunityServer.WebServices.Services.Forums.ForumGroups.GetForumGroupInfo(ip.GroupID, new ForumGroupInfoSerialized());
                        post.ForumPostInfo = CommunityServer.WebServices.Services.Forums.ForumPosts.GetPostInfo(ip.PostID, new PostInfoSerialized());
                        // Forum hits also carry thread info built from ThreadID.
                        post.ForumThreadInfo = CommunityServer.WebServices.Services.Forums.ForumThreads.GetThreadInfo(ip.ThreadID, new ThreadInfoSerialized());

                        // As in the other cases, the endpoint comes from the post info;
                        // application types with no case here leave Endpoint unset.
                        post.Endpoint = post.ForumPostInfo.Endpoint;

                        break;
                }
            }
            else
            {
                //
                // GROUPS
                //
                post.GroupInfo = GroupsFactory.GetGroupInfo(ip.HubSectionID, new GroupInfoSerialized());
                // In the group branch, GroupID is read as a group category rather than as a blog,
                // gallery or forum group.
                post.GroupCategoryInfo = GroupCategories.GetGroupCategoryInfo(ip.GroupID, new GroupCategoryInfoSerialized());

                switch (ip.ApplicationType)
                {
                    case Components.ApplicationType.Weblog:
                        // Each group case fetches the hub again by HubSectionID to build its
                        // container info.
                        post.GroupBlogInfo = GroupBlogs.GetGroupBlogInfo(Hubs.Components.Hubs.GetHub(ip.HubSectionID), new GroupBlogInfoSerialized());
                        post.GroupBlogPostInfo = GroupBlogPosts.GetPostInfo(ip.HubSectionID, ip.PostID, new PostInfoSerialized());

                        post.Endpoint = post.GroupBlogPostInfo.Endpoint;
                        break;
                    case Components.ApplicationType.Gallery:
                        post.GroupMediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(Hubs.Components.Hubs.GetHub(ip.HubSectionID), new GroupMediaGalleryInfoSerialized());
                        post.GroupMediaGalleryPostInfo = GroupMediaGalleryPosts.GetPostInfo(ip.HubSectionID, ip.PostID, new PostInfoSerialized());

                        post.Endpoint = post.GroupMediaGalleryPostInfo.Endpoint;

                        break;
                    case Components.ApplicationType.Forum:
                        post.GroupForumInfo = GroupForums.GetGroupForumInfo(Hubs.Components.Hubs.GetHub(ip.HubSectionID), new GroupForumInfoSerialized());
                        // The group thread info is built from the hub id and ThreadID through
                        // GroupForumThreads.GetThreadInfo.
                        post.GroupForumThreadInfo = GroupForumThreads.GetThreadInfo(ip.HubSectionID, ip.ThreadID, new GroupForumThreadInfoSerialized());
                        post.GroupForumPostInfo = GroupForumPosts.GetPostInfo(ip.HubSectionID, ip.PostID, new PostInfoSerialized());

                        post.Endpoint = post.GroupForumPostInfo.Endpoint;
                        break;
                    // Weikipage hits get only page info; no container info object is attached.
                    case Components.ApplicationType.Weikipage:
                        post.GroupPageInfo = GroupPages.GetPageInfo(ip.HubSectionID, ip.PostID, new PostInfoSerialized());

                        post.Endpoint = post.GroupPageInfo.Endpoint;
                        
                        break;
                    // Hub hits, and any other type inside a group, get only group and category
                    // info and no Endpoint.
                    case Components.ApplicationType.Hub:
                    default:
                        
                        break;
                }
            }


            return post;
        }

        /// <summary>
        /// Parses a serialized search query into the internal search query object and returns it. No error checking on bad data -- will be handled in CSSearch
        /// </summary>
        /// <param name="indexPostQuery"></param>
        /// <returns></returns>
        public static SearchQuery GetSearchQuery(IndexPostQuerySerialized indexPostQuery)
        {
            // Nullable inputs are copied only when present, so the SearchQuery keeps its own
            // defaults for any that are absent; the other fields are copied as given.
            SearchQuery q = new SearchQuery();

            // application types
            if (indexPostQuery.ApplicationTypes != null && indexPostQuery.ApplicationTypes.Length > 0)
            {
                // Each requested application type is converted through its name, so the serialized
                // value must share a name with a member of the components enum.
                List<CommunityServer.Components.ApplicationType> applicationTypes = new List<Components.ApplicationType>();

                foreach (var applicationType in indexPostQuery.ApplicationTypes)
                {
                    applicationTypes.Add(EnumUtility.Parse<Components.ApplicationType>(applicationType.ToString(), true));
                }
                // Types are set only when at least one is given, so a null or empty list leaves
                // the SearchQuery's default.
                q.ApplicationTypes = applicationTypes.ToArray();
            }

            if (indexPostQuery.BestMatchSize.HasValue)
            {
                q.BestMatchSize = indexPostQuery.BestMatchSize.Value;
            }
            if (indexPostQuery.EndDate.HasValue)
            {
                q.EndDate = indexPostQuery.EndDate.Value;
            }
            // GroupsIds, SectionsIds and UsersIds are passed through as given, including null.
            q.GroupsToSearch = indexPostQuery.GroupsIds;
            if (indexPostQuery.GroupId.HasValue)
            {
                q.HubSectionID = indexPostQuery.GroupId.Value;
            }
            q.LogicallyOrTags = indexPostQuery.LogicallyOrTags;
            q.PageIndex = indexPostQuery.PageIndex;
            q.PageSize = indexPostQuery.PageSize;
            q.QueryText = indexPostQuery.Query;
            q.SectionsToSearch = indexPostQuery.SectionsIds;
            // SettingsID is a fixed value and is not taken from the request.
            q.SettingsID = 1000;
            if (indexPostQuery.SortBy.HasValue)
            {
                // The sort order is mapped by name, in the same way as the application types.
                q.SortBy = EnumUtility.Parse<Components.SearchSort>(indexPostQuery.SortBy.Value.ToString());
            }
            if (indexPostQuery.StartDate.HasValue)
            {
                q.StartDate = indexPostQuery.StartDate.Value;
            }
            q.Tags = indexPostQuery.Keywords;
            q.UsersToSearch = indexPostQuery.UsersIds;

            return q;
        }
        
        #endregion
    }
}
