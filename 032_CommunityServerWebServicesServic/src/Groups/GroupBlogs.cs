/*
 * Translates a group's blog between the web service shapes and the hub's weblog sub-application.
 * The read path fills an info object with the endpoint URL and the active flag. The fuller read
 * reuses that object and adds group info, feature switches, a posts endpoint and counts. The write
 * path either hands configuration to ConfigureHubBlog or edits an existing weblog in place. Each
 * method looks the weblog up again through the hub, and a group without a weblog is handled as a
 * normal case, not an error.
 */
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.WebServices.Services.Groups
{
    public class GroupBlogs
    {

        /// <summary>
        /// Starts from a fresh info object and delegates to the overload below.
        /// </summary>
        public static GroupBlogInfoSerialized GetGroupBlogInfo (Hub hub)
        {
            return GetGroupBlogInfo(hub, new GroupBlogInfoSerialized());
        }

        /// <summary>
        /// Fills the caller's object and returns that same instance, which lets GetGroupBlog pass
        /// in a GroupBlogSerialized and cast the result back.
        /// </summary>
        public static GroupBlogInfoSerialized GetGroupBlogInfo(Hub hub, GroupBlogInfoSerialized info)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            // The endpoint is keyed on the hub's SectionID, so it is set even when the group has
            // no weblog.
            info.Endpoint = urls.GroupBlogUrl(hub.SectionID);

            // A null result, or a container that is not a Weblog, means the group has no blog.
            Weblog w = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
            if (w != null)
            {
                info.Enabled = w.IsActive;
            }
            else
            {
                // A group without a weblog is reported as disabled rather than leaving Enabled
                // unset.
                info.Enabled = false;
            }

            return info;
        }

        public static GroupBlogSerialized GetGroupBlog(Hub hub)
        {
            return GetGroupBlog(hub, new GroupBlogSerialized());
        }

        public static GroupBlogSerialized GetGroupBlog(Hub hub, GroupBlogSerialized groupBlog)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            // The cast holds because GetGroupBlogInfo returns the very object it was given, which
            // here is a GroupBlogSerialized.
            groupBlog = (GroupBlogSerialized)GetGroupBlogInfo(hub, groupBlog);
            groupBlog.GroupInfo = GroupsFactory.GetGroupInfo(hub, new GroupInfoSerialized());

            // The weblog is looked up again here with the same arguments as in GetGroupBlogInfo.
            Weblog w = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
            if (w != null)
            {
                groupBlog.EnableComments = w.EnableCommentsOverride;
                groupBlog.EnableRatings = w.EnableRatingsOverride;
                groupBlog.DisplayTrackbacks = w.EnableTrackbacksOverride;
                // The posts endpoint uses the weblog's HubSectionID, while the info endpoint above
                // uses the hub's SectionID.
                groupBlog.Posts = new EndpointSerialized(urls.GroupBlogPostsUrl(w.HubSectionID));

                // Statistics and Posts are assigned only in this branch, so for a group with no
                // weblog they keep whatever values the passed object already had.
                groupBlog.Statistics = new CommunityServer.WebServices.Serialization.Blogs.BlogStatisticsSerialized();
                groupBlog.Statistics.Posts = w.PostCount;
                groupBlog.Statistics.Pages = w.ArticleCount;
                groupBlog.Statistics.Comments = w.CommentCount;
                groupBlog.Statistics.Trackbacks = w.TrackbackCount;
                // CommentsToModerate is filled from the weblog's PostsToModerate count.
                groupBlog.Statistics.CommentsToModerate = w.PostsToModerate;
                groupBlog.Statistics.DiskUsage = w.DiskUsage;
            }
            else
            {
                //nulls out because the group has no blog set up. Turning on.
                groupBlog.EnableComments = true;
                groupBlog.EnableRatings = true;
                groupBlog.DisplayTrackbacks = true;
            }

            return groupBlog;
        }

        /// <summary>
        /// Applies a client's settings. Enabling goes through ConfigureHubBlog, which receives the
        /// nullable switches unchanged along with the current settings id. Disabling touches only
        /// an existing weblog and writes it back only when a value differs.
        /// </summary>
        public static void SetGroupBlog(Hub hub, GroupBlogSerialized groupBlog)
        {
            Weblog w = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;

            if (groupBlog.Enabled)
            {
                CommunityServer.Blogs.Controls.HubWeblogConfigurationSubForm.ConfigureHubBlog(hub, groupBlog.Enabled, groupBlog.EnableRatings, groupBlog.EnableComments, groupBlog.DisplayTrackbacks, CSContext.Current.SettingsID);
            }
            else
            {
                // If the group has no weblog there is nothing to disable, so the request does
                // nothing.
                if (w != null)
                {
                    bool changed = false;
                    // In this branch Enabled is false, so this step deactivates a weblog that is
                    // still active.
                    if (w.IsActive != groupBlog.Enabled)
                    {
                        w.IsActive = groupBlog.Enabled;
                        changed = true;
                    }

                    // A null switch leaves the current value; only a supplied value that differs
                    // marks the weblog as changed.
                    if (groupBlog.EnableRatings.HasValue)
                    {
                        if (w.EnableRatingsOverride != groupBlog.EnableRatings.Value)
                        {
                            w.EnableRatingsOverride = groupBlog.EnableRatings.Value;
                            changed = true;
                        }
                    }
                    if (groupBlog.EnableComments.HasValue)
                    {
                        if (w.EnableCommentsOverride != groupBlog.EnableComments.Value)
                        {
                            w.EnableCommentsOverride = groupBlog.EnableComments.Value;
                            changed = true;
                        }
                    }
                    if (groupBlog.DisplayTrackbacks.HasValue)
                    {
                        if (w.EnableTrackbacksOverride != groupBlog.DisplayTrackbacks.Value)
                        {
                            w.EnableTrackbacksOverride = groupBlog.DisplayTrackbacks.Value;
                            changed = true;
                        }
                    }
                    // Weblogs.Update is skipped when no field differed.
                    if (changed)
                    {
                        CommunityServer.Blogs.Components.Weblogs.Update(w);
                    }
                }
            }
        }
    }
}
