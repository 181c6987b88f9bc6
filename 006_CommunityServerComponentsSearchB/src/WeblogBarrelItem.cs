/*
 * Sets the links for a blog search hit by loading the full blog entry and building URLs from a new
 * WeblogPost holding only the indexed post's ID, name, date and section. Comments also get their
 * type and parent copied so the comment link can be built; entries whose blog is in a hub use
 * hub-scoped links.
 */
using CommunityServer.Components.SearchBarrel;
using CommunityServer.Blogs.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class WeblogBarrelItem : BarrelItem
	{
		public WeblogBarrelItem()
		{
		}

		public override void Format(IndexPost post)
		{
			WeblogPost temp = new WeblogPost();
			temp.PostID = post.PostID;
			temp.Name = post.Name;
			temp.UserTime = post.PostDate;
			temp.SectionID = post.SectionID;

			WeblogPost entry = WeblogPosts.GetWeblogEntry(temp.SectionID, temp.PostID);

			if (entry.BlogPostType != BlogPostType.Comment)
			{
				if (entry.Weblog.HubSectionID == 0)
					post.Url = BlogUrls.Instance().Post(temp);
				else
					post.Url = BlogUrls.Instance().HubPost(entry.Weblog.Hub.ApplicationKey, temp);
			}
			else
			{
				temp.BlogPostType = entry.BlogPostType;
				temp.ParentID = entry.ParentID;

				if (entry.Weblog.HubSectionID == 0)
					post.Url = BlogUrls.Instance().Post(temp, temp.Weblog, entry);
				else
					post.Url = BlogUrls.Instance().HubPost(entry.Weblog.Hub.ApplicationKey, temp);
			}

			// The application link follows the indexed post's HasHubSection flag, while the post
			// link above follows the blog's HubSectionID.
			if (post.HasHubSection)
				post.ApplicationUrl = BlogUrls.Instance().HubBlog(entry.Weblog.Hub.ApplicationKey);
			else
				post.ApplicationUrl = BlogUrls.Instance().Home;
		}

		public override ApplicationType ApplicationType
		{
			get {
				return ApplicationType.Weblog;
			}
		}
	}
}
