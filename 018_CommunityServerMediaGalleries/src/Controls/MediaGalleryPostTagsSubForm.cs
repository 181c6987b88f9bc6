/*
 * Before the base tag form binds, fills a post's Categories from its stored categories so the form
 * shows the post's existing tags. Categories that are already set are left as they are, and data
 * sources that are not MediaGalleryPosts are passed through untouched.
 */
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.MediaGalleries;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Controls;


namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostTagsSubForm : PostTagsSubForm
	{
        public override void DataBind()
        {
            MediaGalleryPost post = this.DataSource as MediaGalleryPost;
            if (post != null && post.Categories == null)
            {
                System.Collections.Generic.List<string> cats = new System.Collections.Generic.List<string>();
                foreach (PostCategory cat in MediaGalleryPosts.GetMediaGalleryPostCategories((MediaGalleryPost)post))
                    cats.Add(cat.Name);
                post.Categories = cats.ToArray();
            }
            base.DataBind();
        }
	}
}
