namespace CommunityServer.MediaGalleries.Controls
{
    using CommunityServer.MediaGalleries.Components;
    using CommunityServer.Controls;
    using System;
    using System.Collections.Generic;
    using Valbeto.Common.Caching;
    using CommunityServer.Components;
    using SectionQuery = CommunityServer.Components.SectionQuery;

    /// <summary>
    /// True when the view type to show for the current page equals ViewType. Precedence: config
    /// without override, gallery cookie, gallery setting, group cookie, most common type in the
    /// group, last-browsed cookie, config default.
    /// </summary>
    public class CurrentMediaGalleryViewTypeCondition : ConditionBase
    {
        public string ViewType
        {
            get { return (string)this.ViewState["ViewType"] ?? string.Empty; }
            set { this.ViewState["ViewType"] = value; }
        }

        public override bool Result
        {
            get
            {
                MediaGalleryConfiguration config = MediaGalleryConfiguration.Instance();
                // MediaGallery view type is not awaays overridable
                if (!config.EnableOverrideViewType)
                {
                    // With overrides off, cookies and per-gallery settings are ignored entirely.
                    return config.DefaultViewType == this.ViewType;
                }

                IPageContext pageContext = MediaGalleryControlUtility.Instance().GetPageContext(this.Page);
                MediaGalleryCookie cookie = new MediaGalleryCookie();

                // A known gallery always decides the result here, so the group and global cookie
                // checks below never run for a gallery page.
                MediaGallery gallery = pageContext.GetCurrent<MediaGallery>();
                // if we know the current gallery, see if the user preferences exist
                if (null != gallery)
                {
                    string currentViewOverride = cookie.GetMediaGalleryViewType(gallery);
                    if (!String.IsNullOrEmpty(currentViewOverride))
                        return currentViewOverride == this.ViewType;
                    else
                        return gallery.ViewType == this.ViewType;
                }
                else
                {
                    Group currentGroup = pageContext.GetCurrent<Group>();
                    // Groups of another application type fall through to the global cookie and
                    // default.
                    if (null != currentGroup && currentGroup.ApplicationType == ApplicationType.MediaGallery)
                    {
                        string currentViewOverride = cookie.GetMediaGalleryViewType(currentGroup);
                        if (!String.IsNullOrEmpty(currentViewOverride))
                            return currentViewOverride == this.ViewType;

                        // if we are browsing a specific group, try and determine the last browsed gallery type for this group

                        // create a cache key to uniquely identify the current group
                        string key = "CurrentMediaGalleryViewType-GroupID" + currentGroup.GroupID.ToString();

                        TCache.CacheLoaderDelegate loader = delegate
                        {
                            // load the most recently modified 100 galleries in this group and count up which gallery type appears the most frequently

                            int maxCount = -1;
                            string maxViewType = string.Empty;
                            Dictionary<string, int> viewTypeCount = new Dictionary<string, int>();
                            SectionQuery query = new SectionQuery();
                            query.ApplicationType = ApplicationType.MediaGallery;
                            query.GroupID = currentGroup.GroupID;
                            query.RequireSectionIsActive = true;

                            // perf load reasonable # galleries
                            query.PageSize = 100;
                            query.PageIndex = 0;
                            query.SortOrder = SortOrder.Descending;
                            query.SectionSortBy = SectionSortBy.ModificationDate;
                            // Permissions and language are ignored so the cached answer does not
                            // depend on which user first filled it.
                            query.IgnorePermissions = true;
                            query.IgnoreLanguageFilter = true;

                            foreach (MediaGallery pg in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(query, CSContext.Current, true, false).Items)
                            {
                                if (pg.IsActive)
                                {
                                    int count = 0;
                                    viewTypeCount.TryGetValue(pg.ViewType, out count);
                                    count++;
                                    viewTypeCount[pg.ViewType] = count;

                                    // Ties keep whichever type reached the count first. For
                                    // example, types A, B, B, A give A, since B only equals A's
                                    // count and never exceeds it.
                                    if (count > maxCount)
                                    {
                                        maxViewType = pg.ViewType;
                                        maxCount = count;
                                    }
                                }
                            }

                            // With no active galleries this is empty, which matches only an empty
                            // ViewType.
                            return maxViewType;
                        };



                        int cacheMinutes = 60; // 1 hour
                        int warningMinutes = 60;
                        string currentAcceptGalleryType = CSCache<string>.Get(key, cacheMinutes, warningMinutes, loader);
                        return currentAcceptGalleryType == this.ViewType;
                    }
                }

                // if we don't know the last type of gallery, look in the cookie for the last browsed gallery type
                {
                    string currentViewOverride = cookie.GetMediaGalleryViewType();
                    if (!String.IsNullOrEmpty(currentViewOverride))
                        return currentViewOverride == this.ViewType;
                }

                // if we don't have a last browsed gallery, return the default
                return MediaGalleryConfiguration.Instance().DefaultViewType == this.ViewType;
            }
        }
    }
}
