/*
 * Writes the RSS feed for a media gallery that sits in a hub. It overrides the base writer's post
 * link, category and channel steps so their URLs point at hub pages built from
 * CurrentSection.Hub.ApplicationKey. Each post category becomes an RSS category element whose
 * domain is the hub's tag browser, filtered to that one category name.
 */
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using System.Collections.Generic;

namespace CommunityServer.MediaGalleries.Components
{
    public class HubsRssWriter : BaseMediaGalleryRssWriter
    {
        protected Hub currentHub;

        public HubsRssWriter(List<Post> posts, MediaGallery g, Hub hub, string baseUrl)
            : base(posts, g, baseUrl)
        {
            currentHub = hub;
        }

        protected override string BuildLink(Post p)
        {
            return MediaGalleryUrls.Instance().HubMediaGalleryPost(CurrentSection.Hub.ApplicationKey, p.PostID);
        }

        protected override void AddCategoriesToWriter(Post p)
        {
            MediaGalleryPost post = p as MediaGalleryPost;

            // Posts that are not MediaGalleryPost, or that report no categories, get no category
            // elements and skip the category lookup entirely.
            if (post != null && post.HasCategories)
            {
                List<PostCategory> categories = MediaGalleryPosts.GetMediaGalleryPostCategories(post);

                if (categories != null && categories.Count > 0)
                {
                    foreach (PostCategory c in categories)
                    {
                        base.WriteStartElement("category");
                        base.WriteAttributeString("domain", this.FormatUrl(HubUrls.Instance().TagsBrowser(CurrentSection.Hub.ApplicationKey, new string[] { c.Name })));
                        base.WriteString(c.Name);
                        base.WriteEndElement();
                    }
                }
            }
        }

        protected override void WriteChannel()
        {
            // The channel links to the hub's gallery page, while its description and language come
            // from the gallery itself.
            base.BuildChannel(MediaGalleryUrls.Instance().HubMediaGallery(CurrentSection.Hub.ApplicationKey), CurrentMediaGallery.Description, CurrentMediaGallery.DefaultLanguage);
        }
    }
}
