/*
 * Builds an RSS feed of gallery posts on top of BaseRssWriter by overriding its hooks for the
 * title, channel, item links, enclosures, bodies and author names. The constructor passes null as
 * the base class's second argument and keeps an optional group. When a group is given, the channel
 * links to the gallery listing and is described by the group's name. Otherwise it links to the
 * gallery home and uses the site description. Posts that are not gallery posts fall back to the
 * base body and user name.
 */
namespace CommunityServer.Galleries.Components
{
    using System.Web;
    using System.Web.Caching;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Data.SqlClient;


    using CommunityServer.Components;
    using Group = CommunityServer.Components.Group;

    using cscommon = CommunityServer.Components.CommonDataProvider;


    /// <summary>
    /// Marshal to an xml feed for the site galleries.
    /// </summary>
    public class AggregateRssWriter : BaseRssWriter
    {
        /// <summary>
        /// Set once by the constructor. Null means the feed is site-wide rather than for one group.
        /// </summary>
        protected Group CurrentGroup;

        protected bool HasGroup
        {
            get { return (CurrentGroup != null); }
        }

        public AggregateRssWriter(
            List<Post> posts,
            Group group,
            string baseUrl
            )
            : base(posts, null, baseUrl)
        {
            CurrentGroup = group;
        }

        protected override string Title
        {
            get { return CSContext.Current.SiteSettings.SiteName; }
        }

        protected override string EnclosureUrl(PostAttachment pa)
        {
            // Remote attachments keep their full address in FileName, so it is returned unchanged.
            // Local ones are resolved through their gallery's attachment URL and prefixed with
            // BaseUrl.
            if (pa.IsRemote)
                return pa.FileName;

            Gallery g = Galleries.GetGallery(pa.SectionID);

            return BaseUrl + GalleryUrls.Instance().AttachmentUrl(g, pa);
        }

        protected override void PostBody(Post p)
        {
            GalleryPost gPost = p as GalleryPost;
            if (gPost == null)
            {
                base.PostBody(p);
                return;
            }

            string desc;
            // With excerpt syndication on, the item gets the stored excerpt or, failing that, the
            // rendered body passed through Formatter.RemoveHtml with a limit of 500, followed by a
            // "read more" link to the picture page. Otherwise the full rendered body is written.
            if (gPost.SyndicateExcerpt)
            {
                if (gPost.HasExcerpt)
                    desc = gPost.Excerpt;
                else
                    desc = Formatter.RemoveHtml(p.RenderedBody(PostTarget.Rss), 500);

                desc = string.Format("{0}...(<a href=\"{1}\">read more</a>)", desc, FormatUrl(BuildLink(p)));
            }
            else
            {
                desc = p.RenderedBody(PostTarget.Rss);
            }

            WriteElementString("description", desc);
        }

        protected override void WriteItem(Post p)
        {
            base.WriteItem(p);
        }

        protected override void WriteChannel()
        {
            string link;
            string description;

            if (HasGroup)
            {
                link = GalleryUrls.Instance().GalleryListing;

                description = CurrentGroup.Name;
            }
            else
            {
                link = GalleryUrls.Instance().Home;

                description = CSContext.Current.SiteSettings.SiteDescription;
            }

            BuildChannel(link, description);
        }


        protected override string BuildLink(Post p)
        {
            return GalleryUrls.Instance().PictureUrl(p as GalleryPost);
        }

        protected override string GetUserName(Post p)
        {
            GalleryPost gPost = p as GalleryPost;
            if (gPost == null)
                return base.GetUserName(p);

            return Globals.HtmlDecode(gPost.DisplayName);
        }

    }
}
