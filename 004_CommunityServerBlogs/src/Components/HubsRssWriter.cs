/*
 * Writes RSS items for weblog posts so that every link points into a hub rather than the weblog
 * itself. Each post link, read-more link, comment feed, comments page, category domain and the
 * channel link are built from the hub's application key. The base writer drives the output and
 * calls these overrides. Posts that are not WeblogPost instances fall back to the base body
 * rendering.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Components
{
    public class HubsRssWriter : BaseWeblogRssWriter
    {
        /// <summary>
        /// Hub whose ApplicationKey is used by every URL built below; it is set only by the
        /// constructor and dereferenced without a check, so it must be non-null.
        /// </summary>
        protected Hub currentHub;

        public HubsRssWriter(List<Post> posts, Weblog weblog, Hub hub, string baseUrl)
            : base(posts, weblog, baseUrl)
        {
            currentHub = hub;
        }

        protected override void PostBody(Post post)
        {
            WeblogPost weblogPost = post as WeblogPost;
            // Only weblog posts carry the excerpt settings, so any other post type gets the base
            // writer's description.
            if (weblogPost == null)
            {
                base.PostBody(post);
                return;
            }

            string renderedBody = null;

            // In excerpt mode, a stored excerpt is used as is; otherwise the RSS-rendered body has
            // its HTML removed, with ExcerptSize passed along. Either way a "...(read more)"
            // anchor to the hub post URL from BuildLink is appended.
            if (weblogPost.SyndicateExcerpt)
            {
                if (weblogPost.HasExcerpt)
                {
                    renderedBody = weblogPost.Excerpt;
                }
                else
                {
                    renderedBody = Formatter.RemoveHtml(post.RenderedBody(PostTarget.RSS), weblogPost.ExcerptSize);
                }

                renderedBody = string.Format("{0}...(<a href=\"{1}\">read more</a>)", renderedBody,
                                             FormatUrl(BuildLink(post)));
            }
            else
            {
                renderedBody = weblogPost.RenderedBody(PostTarget.RSS);
            }

            // The 1x1 image pointing at the AggView URL for this post ID is appended after either
            // the excerpt or the full body.
            if (EnableAggBugs)
            {
                renderedBody = string.Format("{0}<img src=\"{1}\" width=\"1\" height=\"1\">", renderedBody,
                                             FormatUrl(Globals.GetSiteUrls().AggView(weblogPost.PostID)));
            }

            WriteElementString("description", renderedBody);
        }

        /// <summary>
        /// The result is used both as the item link and inside the read-more anchor; the post is
        /// cast to WeblogPost, so other types reach HubPost as null.
        /// </summary>
        protected override string BuildLink(Post post)
        {
            return BlogUrls.Instance().HubPost(currentHub.ApplicationKey, post as WeblogPost);
        }

        /// <summary>
        /// Comments are offered only when the base allows them and the weblog's
        /// EnableCommentsOverride is also on.
        /// </summary>
        protected override bool AllowComments
        {
            get { return base.AllowComments && CurrentWeblog.EnableCommentsOverride; }
        }

        protected override string EnclosureUrl(PostAttachment postAttachment)
        {
            return FormatUrl(postAttachment.Url);
        }

        /// <summary>
        /// Each category tag becomes a &lt;category&gt; element whose domain attribute is the hub's
        /// tag browser filtered to that single tag name.
        /// </summary>
        protected override void AddCategoriesToWriter(Post post)
        {
            WeblogPost wp = post as WeblogPost;
            if (wp != null && wp.HasCategories)
            {
                System.Collections.ArrayList categories = WeblogPosts.GetCategoryTags(wp);
                if (categories != null && categories.Count > 0)
                {
                    HubUrls hubController = HubUrls.Instance();
                    foreach (CategoryTag tag in categories)
                    {
                        WriteStartElement("category");
                        WriteAttributeString("domain",
                                             FormatUrl(hubController.TagsBrowser(currentHub.ApplicationKey,
                                                                                 new string[] { tag.Name })));
                        WriteString(tag.Name);
                        WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Methods that writes out the comment support elements
        /// </summary>
        /// <param name="post"></param>
        protected override void PostComments(Post post)
        {
            // Base comment output is written first; the wfw:commentRss and comments elements are
            // added only for unlocked weblog posts whose weblog has comments enabled.
            base.PostComments(post);
            CSContext ctx = CSContext.Current;

            WeblogPost wp = post as WeblogPost;

            if (wp != null && CurrentWeblog.EnableCommentsOverride && !wp.IsLocked)
            {
                if (CurrentWeblog.EnableRssCommentFeedsOverride)
                {
                    // If the anonymous user may view the weblog, the plain comment feed URL is
                    // written; otherwise the URL carries a user name token for the current context
                    // user.
                    if (Permissions.ValidatePermissions(CurrentWeblog, Permission.View, Users.GetAnonymousUser(true)))
                        WriteElementString("wfw", "commentRss", "http://wellformedweb.org/CommentAPI/",
                                           FormatUrl(
                                               BlogUrls.Instance().HubRssComments(currentHub.ApplicationKey, post.PostID)));
                    else
                        WriteElementString("wfw", "commentRss", "http://wellformedweb.org/CommentAPI/",
                                           FormatUrl(
                                               SiteUrls.FormatUrlWithUserNameToken(
                                                   BlogUrls.Instance().HubRssComments(currentHub.ApplicationKey, post.PostID), ctx.User)));
                }
                WriteElementString("comments", FormatUrl(BlogUrls.Instance().HubPostComments(currentHub.ApplicationKey, post as WeblogPost)));
            }
        }

        /// <summary>
        /// The channel links to the hub blog URL, with the current section's description and the
        /// weblog's default language.
        /// </summary>
        protected override void WriteChannel()
        {
            base.BuildChannel(BlogUrls.Instance().HubBlog(currentHub.ApplicationKey), CurrentSection.Description,
                              CurrentWeblog.DefaultLanguage);
        }
    }
}
