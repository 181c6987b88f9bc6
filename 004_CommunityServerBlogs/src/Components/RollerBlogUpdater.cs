/*
 * Runs as a scheduled task that, for each site settings ID the SiteSettingsManager iterates,
 * fetches the out-of-date enabled roller feeds, records any fetch failure as a feed state, and
 * imports new feed items as external weblog posts. A CSContext is created for each settings ID
 * before any feed lookups and unloaded after that site's feeds are done. UpdateFeed reads one feed
 * and either saves an error state or passes the result to ProcessFeedItems. ProcessFeedItems
 * compares item links against the stored RollerBlogPost records: unknown links become new posts
 * plus tracking records, and known links get their comment count refreshed. TaggerExtractor
 * supplies extra tags parsed from item HTML.
 */
using System;
using System.Net;
using CommunityServer.Components;

using System.Collections;
using System.Diagnostics;
using System.Web;
using System.Xml;
using Valbeto.Common.Caching;

using CommunityServer;

using Rss;
using Valbeto.Tasks;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// The <see cref="RollerBlogUpdater"/> scheduled task updates the roller blog feeds of every site, utilizing the
    /// <see cref="SiteSettingsManager"/> class.
    /// </summary>
    public class RollerBlogUpdater : ITask
    {
        /// <summary>
        /// Category passed to every warning this task logs, always with event ID 413.
        /// </summary>
        const string CATEGORY_STRING = "RollerBlogUpdater";

        /// <summary>
        /// Executes the task when called from the CS platform
        /// </summary>
        /// <param name="node">The XML element as defined in communityserver.config</param>
        public void Execute(XmlNode node)
        {
            SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(UpdateBlogRollPerSettingsID));
        }

        private void UpdateBlogRollPerSettingsID(int settingsid)
        {
            // The context must exist before the feed query and posting, because code such as
            // PostFormatting reads CSContext.Current; Unload clears it before the next settings ID
            // is processed.
            CSContext.Create(settingsid);
            // Only feeds the provider reports as both enabled and out of date are fetched; the
            // list holds RollerBlogFeed items.
            ArrayList allFeedArrayList = RollerBlogFeeds.GetAllOutOfDateEnabledFeeds();
            UpdateAllFeeds(allFeedArrayList);

            CSContext.Unload();
        }

        private void UpdateAllFeeds(ArrayList feeds)
        {
            for (int i = 0; i < feeds.Count; i++)
            {
                RollerBlogFeed feed = (RollerBlogFeed)feeds[i];
                UpdateFeed(feed);
            }
        }

        private void UpdateFeed(RollerBlogFeed feed)
        {
            Rss.RssFeed rssFeed = null;
            // Starts as success; a cached response or any catch below changes it, and any value
            // other than success stops processing before items are read.
            FeedState newState = FeedState.UpdateSuccessful;

            try
            {
                rssFeed = RssFeed.Read(feed.CreateRequest());

                // A cached response counts as no change, so its items are not reprocessed and only
                // the state and date are saved.
                if (rssFeed.Cached)
                    newState = FeedState.FeedCached;

            }
            //404 handling
            catch (System.Net.WebException wex)
            {
                // The HTTP status is found by searching the exception text for the code in
                // parentheses, e.g. a message containing "(404)" maps to FeedNotFound and "(304)"
                // to FeedCached; IndexOf must be greater than 0, so the code cannot sit at the
                // very start.
                if (wex.Message.IndexOf("(404)") > 0)
                {
                    EventLogs.Warn(string.Format("404 Error Feed: {0} Section: {1}", feed.SiteUrl, feed.SectionId), CATEGORY_STRING, 413);
                    newState = FeedState.FeedNotFound;
                }
                else if (wex.Message.IndexOf("(304)") > 0)
                    newState = FeedState.FeedCached;
                else
                {
                    EventLogs.Warn(string.Format("Unknown error on Feed.CreateRequest() Message: {0} Feed: {1} Section: {2}", wex.Message, feed.SiteUrl, feed.SectionId), CATEGORY_STRING, 413);
                    newState = FeedState.UnknownError;
                }
            }
            //invalid formats
            catch (System.Xml.XmlException xex)
            {
                // Malformed XML is recorded as InvalidFormat rather than UnknownError, so it stays
                // distinguishable in the feed state.
                EventLogs.Warn(string.Format("Invalid Format Feed.CreateRequest() Xml Exception Message: {0} Feed: {1} Section: {2}", xex.Message, feed.SiteUrl, feed.SectionId), CATEGORY_STRING, 413);
                newState = FeedState.InvalidFormat;
            }
            //permissions
            catch (System.Security.SecurityException sex)
            {
                // Security failures and, below, any other exception both fall back to UnknownError
                // after logging.
                EventLogs.Warn(string.Format("Security exception on Feed.CreateRequest() Message: {0} Feed: {1} Section: {2}", sex.Message, feed.SiteUrl, feed.SectionId), CATEGORY_STRING, 413);
                newState = FeedState.UnknownError;
            }
            catch (Exception ex)
            {
                EventLogs.Warn(string.Format("General Error Feed.CreateRequest() Xml Exception Message: {0} Feed: {1} Section: {2}", ex.Message, feed.SiteUrl, feed.SectionId), CATEGORY_STRING, 413);
                newState = FeedState.UnknownError;
            }

            //If there was an error, update the feed state and return.
            if (newState != FeedState.UpdateSuccessful)
            {
                // Saves the non-success state stamped with the current time; rssFeed is not
                // touched on this path.
                feed.State = newState;
                feed.LastUpdateDate = DateTime.Now;
                RollerBlogFeeds.UpdateFeed(feed);
                return;
            }

            // Reached only on UpdateSuccessful, which requires RssFeed.Read and the Cached check
            // to have succeeded, so rssFeed is non-null here.
            ProcessFeedItems(rssFeed, feed);
        }

        private void ProcessFeedItems(Rss.RssFeed rssFeed, RollerBlogFeed feed)
        {
            // Indexes the stored tracking records by PermaLink; for a duplicated permalink the
            // first record wins and later ones are only logged.
            ArrayList existingPosts = RollerBlogsDataProvider.Instance().GetRollerBlogPosts(feed);
            Hashtable postHash = new Hashtable();

            for (int i = 0; i < existingPosts.Count; i++)
            {
                RollerBlogPost rbp = (RollerBlogPost)existingPosts[i];
                if (!postHash.ContainsKey(rbp.PermaLink))
                    postHash.Add(rbp.PermaLink, rbp);
                else
                    EventLogs.Warn(string.Format("Error Processing Feed: {0} SectionID: {2} PostID {1}; The database contains duplicate permalinks... {2}", feed.UrlId, rbp.PostID, feed.SectionId), CATEGORY_STRING, 413);
            }

            // A feed with no channels returns before the update date is saved, so the feed keeps
            // its previous date and state.
            if (rssFeed.Channels == null || rssFeed.Channels.Count < 1)
                return;

            // Only the first channel is read; the date is saved before the items are processed, so
            // a failure below leaves the new date alongside an UnknownError state.
            Rss.RssChannel channel = rssFeed.Channels[0];
            feed.LastUpdateDate = DateTime.Now;
            RollerBlogFeeds.UpdateFeed(feed);

            try
            {
                // Every imported post is added under the anonymous user, while the channel title
                // is set as the displayed author name.
                User user = Users.GetAnonymousUser(true);

                //Get updated posts
                foreach (RssItem item in channel.Items)
                {
                    // Items without a link are skipped entirely, because the link is the only key
                    // that stops an item being imported twice.
                    if (item.Link != null && item.Link.ToString() != "")
                    {
                        //if it's a new post
                        if (!postHash.ContainsKey(item.Link.ToString()))
                        {
                            WeblogPost tempPost = new WeblogPost();
                            // Post defaults such as config, ratings, trackbacks, notification and
                            // moderation come from the target weblog, fetched again for each new
                            // item.
                            Weblog feedWeblog = Weblogs.GetWeblog(feed.SectionId, true);

                            tempPost.PostConfig = feedWeblog.DefaultPostConfig;
                            tempPost.EnableRatings = feedWeblog.EnableRatingsDefault;
                            tempPost.EnableTrackBacks = feedWeblog.EnableTrackbacksDefault;
                            tempPost.EnableAllOwnerNotification = feedWeblog.EnableAllOwnerNotification;
                            tempPost.FeedbackNotificationType = feedWeblog.FeedbackNotificationType;
                            tempPost.ModerationType = feedWeblog.ModerationTypeDefault;
                            tempPost.IsExternal = true;

                            tempPost.SectionID = feed.SectionId;
                            tempPost.ParentID = 0;
                            tempPost.BlogPostType = BlogPostType.Post;
                            // PostID -1 marks a new post; PostFormatting likewise treats IDs of
                            // zero or below as new when deciding whether to record the host
                            // address.
                            tempPost.PostID = -1;
                            tempPost.TitleUrl = item.Link.ToString();
                            tempPost.Subject = Globals.HtmlDecode(item.Title);

                            tempPost.ExcerptSize = feed.ExerptSize;
                            // Excerpt display is the inverse of the feed's full-text flag: a feed
                            // with PostFullText true shows the whole body.
                            tempPost.DisplayExcerpt = !feed.PostFullText;

                            tempPost.Body = item.Description;
                            tempPost.PostType = PostContentType.Text;
                            tempPost.SubmittedUserName = Globals.HtmlDecode(channel.Title);
                            tempPost.Username = Globals.HtmlDecode(channel.Title);
                            tempPost.SetExtendedAttribute("channel_link", channel.Link.ToString());

                            // Clearing FormattedBody makes PostFormatting copy Body into it for
                            // Post types.
                            tempPost.FormattedBody = null;
                            // A PubDate at or before DateTime.MinValue is treated as missing, so
                            // the current time is used for both dates.
                            if (item.PubDate.Ticks <= DateTime.MinValue.Ticks)
                            {
                                tempPost.PostDate = DateTime.Now;
                                tempPost.UserTime = DateTime.Now.ToLocalTime();
                            }
                            else
                            {
                                tempPost.PostDate = item.PubDate.ToLocalTime();
                                tempPost.UserTime = item.PubDate;
                            }
                            tempPost.IsAggregated = feed.IsBlogAggregated;
                            tempPost.IsCommunityAggregated = feed.IsBlogRollAggregated;
                            tempPost.SyndicateExcerpt = true;

                            //Add Categories to post if they exist
                            if (item.Categories != null && item.Categories.Count > 0)
                            {
                                // Tags come first from links found in the description, then each
                                // RSS category name is appended, with no duplicate removal; items
                                // with no categories get no tags at all, even if the description
                                // contains tag links.
                                ArrayList itemTags = TaggerExtractor.GetTags(item.Description);
                                for (int j = 0; j < item.Categories.Count; j++)
                                {
                                    itemTags.Add(item.Categories[j].Name);
                                }

                                tempPost.Categories = itemTags.ToArray(typeof(string)) as string[];
                            }

                            int postId = -1;
                            // Add returns the new ID through postId; a tracking record is written
                            // only for a positive ID, so a failed insert leaves the link unknown
                            // and it is tried again on a later run.
                            WeblogPosts.Add(tempPost, user, out postId);

                            if (postId > 0)
                            {
                                RollerBlogPost rollerPost = new RollerBlogPost();
                                rollerPost.PostID = postId;
                                rollerPost.PermaLink = item.Link.ToString();
                                rollerPost.CommentsUrl = item.Comments;

                                try
                                {
                                    // Reading the comment count may throw; the empty catch leaves
                                    // a new record's count at its default of 0.
                                    rollerPost.CommentCount = item.CommentCount;
                                }
                                catch { }

                                if (item.Guid != null)
                                {
                                    rollerPost.GuidName = item.Guid.Name;
                                    // The permalink flag is compared by its string form: the text
                                    // "DBBool.Null" or "DBBool.False" gives false, and any other
                                    // text gives true.
                                    if (item.Guid.PermaLink.ToString() == "DBBool.Null" || item.Guid.PermaLink.ToString() == "DBBool.False")
                                        rollerPost.GuidIsPermaLink = false;
                                    else
                                        rollerPost.GuidIsPermaLink = true;
                                }
                                else if (item.Link != null)
                                {
                                    // Without a guid, the item link stands in as the guid name.
                                    rollerPost.GuidName = item.Link.ToString();
                                }
                                else
                                {
                                    rollerPost.GuidName = "Not Provided";
                                }

                                rollerPost.SectionId = feed.SectionId;
                                rollerPost.UrlId = feed.UrlId;
                                RollerBlogPosts.AddPost(rollerPost);
                            }
                        }
                        //it's an existing post
                        else
                        {
                            //get the existing roller post
                            RollerBlogPost rollerPost = (RollerBlogPost)postHash[item.Link.ToString()];
                            // For known links only the comment count is refreshed; if reading it
                            // throws, the stored count is kept and the record is still saved.
                            try
                            {
                                //Update the comment count if it changed.
                                rollerPost.CommentCount = item.CommentCount;
                            }
                            catch { }
                            RollerBlogPosts.UpdatePost(rollerPost);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while processing items marks the whole feed UnknownError; posts
                // added before the failure remain.
                EventLogs.Warn(string.Format("Could not update feed items Feed: {0} Section: {1} Error Message: {2} Stack Trace: {3}", feed.SiteUrl, feed.SectionId, ex.Message, ex.StackTrace), CATEGORY_STRING, 413);
                feed.State = FeedState.UnknownError;
                RollerBlogFeeds.UpdateFeed(feed);
            }
        }

        private class TaggerExtractor
        {
            /// <summary>
            /// Returns a new list, empty for null or empty text; for each link match that also
            /// passes ValidRegex, each ValueRegex match loses its first character and last four,
            /// e.g. a 10-character match keeps characters 1 through 5.
            /// </summary>
            public static System.Collections.ArrayList GetTags(string text)
            {
                ArrayList htmlTags = new ArrayList();

                if (!Globals.IsNullorEmpty(text))
                {
                    string tag;
                    foreach (System.Text.RegularExpressions.Match m in CSRegex.LinkRegex().Matches(text))
                    {
                        if (CSRegex.ValidRegex().IsMatch(m.Value))
                        {
                            System.Text.RegularExpressions.MatchCollection values = CSRegex.ValueRegex().Matches(m.Value);
                            foreach (System.Text.RegularExpressions.Match m2 in values)
                            {
                                tag = m2.Value;
                                htmlTags.Add(tag.Substring(1, tag.Length - 5));
                            }
                        }
                    }
                }

                return htmlTags;
            }
        }
    }
}
