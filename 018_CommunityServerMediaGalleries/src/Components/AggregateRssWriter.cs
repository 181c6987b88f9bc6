/*
 * Writes an RSS feed of media gallery posts, scoped either to one group or to the whole site. The
 * constructor passes a null section to the base writer and keeps the group. WriteChannel takes the
 * channel link and description from the group when one is set, and otherwise uses the media
 * gallery home page and the site description. Item links point at each post's gallery page, and
 * enclosure URLs become full paths. Media gallery posts get their RSS-rendered body and decoded
 * display name, while any other post type falls back to the base writer's behaviour.
 */
using System.Collections.Generic;
using CommunityServer.Components;
namespace CommunityServer.MediaGalleries.Components
{
	public class AggregateRssWriter : BaseRssWriter
	{
        protected Group CurrentGroup;

        protected bool HasGroup
        {
            get
            {
                return CurrentGroup != null;
            }
        }

		public AggregateRssWriter(List<Post> posts, Group group, string baseUrl)
			: base(posts, null, baseUrl)
		{
			CurrentGroup = group;
		}

		protected override string Title
		{
			get
			{
				return CSContext.Current.SiteSettings.SiteName;
			}
		}

		protected override string EnclosureUrl(PostAttachment pa)
		{
			return Globals.FullPath(pa.Url);
		}

		protected override void PostBody(Post p)
		{
			MediaGalleryPost post = p as MediaGalleryPost;
			if(post == null)
			{
				base.PostBody(p);
				return;
			}
			string body = p.RenderedBody(PostTarget.Rss);
			WriteElementString("description", body);
		}

		protected override void WriteItem(Post p)
		{
			base.WriteItem(p);
		}

		
        protected override void WriteChannel()
        {
            string link = null;
            string description = null;

            // HasGroup is true only when the constructor received a non-null group.
            if (HasGroup)
            {
                link = MediaGalleryUrls.Instance().ViewMediaGalleryGroup(CurrentGroup.GroupID);
                description = CurrentGroup.Name;
            }
            else
            {
                link = MediaGalleryUrls.Instance().Home;
                description = CSContext.Current.SiteSettings.SiteDescription;
            }

            BuildChannel(link, description);
			
        }
		protected override string BuildLink(Post p)
		{
       		return MediaGalleryUrls.Instance().ViewMediaGalleryPost(p.Section.ApplicationKey, p.PostID);
		}

		protected override string GetUserName(Post p)
		{
			MediaGalleryPost post = p as MediaGalleryPost;
			if(post == null)
				return base.GetUserName(p);

			return Globals.HtmlDecode(post.DisplayName);
		}
	}
}
