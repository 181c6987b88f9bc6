/*
 * Writes an Atom feed for weblog posts shown within a hub. It reuses the base weblog Atom writer
 * but points post links, the home link, the self link and category schemes at hub URLs built from
 * the hub's application key. The constructor stores the hub before any override can run, and every
 * override reads currentHub. For each post with categories, it writes one Atom category element
 * per tag, whose scheme is the hub tag browser URL for that single tag.
 */
using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Components
{
    public class HubAtomWriter : BaseWeblogAtomWriter
    {

        protected Hub currentHub;

        public HubAtomWriter(List<Post> posts, Section section, Hub hub, string baseUrl)
            : base(posts, section, baseUrl)
        {
            currentHub = hub;
        }

        protected override string BuildLink(Post post)
        {
			return CommunityServer.Blogs.Components.BlogUrls.Instance().HubPost(currentHub.ApplicationKey, post as WeblogPost);
        }

        protected override string HomeLink
        {
			get { return FormatUrl(CommunityServer.Blogs.Components.BlogUrls.Instance().HubBlog(currentHub.ApplicationKey)); }
        }

        protected override void WriteChannel()
        {
            // The channel title and description still come from the current weblog; only the link
            // is the hub's.
            BuildChannel(CurrentWeblog.Name, HomeLink, CurrentWeblog.Description);
        }

        protected override string SelfUrl
        {
			get { return FormatUrl(CommunityServer.Blogs.Components.BlogUrls.Instance().HubAtom(currentHub.ApplicationKey)); }
        }

        protected override string EnclosureUrl(PostAttachment pa)
        {
            // Attachment URLs are only passed through FormatUrl, with no hub-specific path.
            return FormatUrl(pa.Url);
        }

        protected override void ExtendendElements(Post p)
        {
            WeblogPost wpost = p as WeblogPost;
            if (wpost != null && wpost.HasCategories)
            {
                ArrayList tags = WeblogPosts.GetCategoryTags(wpost);
                if (tags != null && tags.Count > 0)
                {
                    HubUrls urls = HubUrls.Instance();
                    foreach (CategoryTag categoryTag in tags)
                    {
                        // category
                        this.WriteStartElement("category");

                        this.WriteAttributeString("term", categoryTag.Name);
                        this.WriteAttributeString("scheme", FormatUrl(urls.TagsBrowser(currentHub.ApplicationKey, new string[] { categoryTag.Name })));

                        this.WriteEndElement();
                    }
                }
            }
        }
    }
}
