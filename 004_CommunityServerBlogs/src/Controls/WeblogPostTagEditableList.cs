/*
 * Supplies the weblog post whose tags the inherited editable tag list shows. The getter resolves
 * the current post from the control's context on first access and caches it. The setter accepts
 * only a WeblogPost of type Post or Article. Any other post type, a non-post object or null throws
 * InvalidCastException and leaves the cached post unchanged.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class WeblogPostTagEditableList : TaggableContentTagEditableList
    {
        private WeblogPost _weblogPost;

		#region Public Properties
		
        public override object DataSource
        {
            get
            {
                if (_weblogPost == null)
                {
                    _weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
                }
                
                return _weblogPost;
            }
            set
            {
                if (value is WeblogPost)
                {
                    WeblogPost post = value as WeblogPost;
                    if (post.BlogPostType != BlogPostType.Article && post.BlogPostType != BlogPostType.Post)
                    {
                        throw new InvalidCastException("DataSource must be a valid WeblogPost of type Post or Article");
                    }
                    _weblogPost = post;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid WeblogPost object");
                }
            }
		}

		#endregion
	}
}
