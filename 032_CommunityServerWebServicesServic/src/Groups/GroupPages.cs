/*
 * Builds serialized views of group hub pages for web service responses: a single page, a paged
 * list of a group's pages, or just an id and endpoint written into an existing post info object.
 * Endpoint URLs are built from the current request context's full site URL, so every method here
 * needs a current CSContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization;

namespace CommunityServer.WebServices.Services.Groups
{
    public class GroupPages
    {
        #region Single Page or Page Info

        public static GroupPageSerialized GetPage(int pageId)
        {
            var page = HubPages.GetHubPage(pageId);

            // Delegates to the HubPage overload, which builds the endpoint from the page's own
            // section and post ids.
            return GetPage(page);
        }

        public static GroupPageSerialized GetPage(HubPage page)
        {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            var info = new GroupPageSerialized();

            info.Id = page.PostID;
            info.Endpoint   = urls.GroupPageUrl(page.SectionID, page.PostID);
            info.Title      = page.Subject;
            info.Body       = page.Body;
            
            return info;
        }

        #endregion

        #region PostPageSerialized

        public static GroupPageListSerialized GetPages(int groupId, List<string> queryOptions)
        {
            var opts = new PagedQuerySerialized(queryOptions);
            var query = new HubThreadQuery();

            query.SectionID = groupId;
            // Paging values come from the parsed query options, and the response reports them back
            // from the query object.
            query.PageIndex = opts.PageIndex;
            query.PageSize = opts.PageSize;

            var pages = HubPages.GetHubPages(query);

            var list = new GroupPageListSerialized();
            // TotalCount covers every matching page in the group, while Items holds only the
            // requested page of results.
            list.TotalCount = pages.TotalRecords;
            list.PageIndex = query.PageIndex;
            list.PageSize = query.PageSize;

            List<GroupPageSerialized> items = new List<GroupPageSerialized>();
            // Each thread is cast to HubPage by the foreach and serialized with the single-page
            // overload.
            foreach (HubPage item in pages.Threads)
                items.Add(GetPage(item));

            list.Items = items.ToArray();

            return list;
        }

        public static PostInfoSerialized GetPageInfo(HubPage page, PostInfoSerialized info)
        {
            return GetPageInfo(page.SectionID, page.PostID, info);
        }

        /// <summary>
        /// Mutates and returns the caller's info object, setting only Id and Endpoint and leaving
        /// its other fields as they were.
        /// </summary>
        public static PostInfoSerialized GetPageInfo(int hubId, int postId, PostInfoSerialized info)
        {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Id = postId;
            info.Endpoint = urls.GroupPageUrl(hubId, postId);

            return info;
        }

        #endregion    
    }
}
