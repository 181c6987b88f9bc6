using System;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{

	/// <summary>
	/// Displays buttons to allow a user to mark or unmark the current weblog post as a favorite.
	/// </summary>
	/// <example>
	/// <code>
	/// &lt;ww:WeblogPostFavoriteToggleButton ForeColor="blue" runat="server" /&gt;
	/// </code>
	/// </example>
	public class WeblogPostFavoriteToggleButton : FavorableContentToggleButton
	{

		private WeblogPost _weblogPost;

		/// <summary>
		/// Gets or sets the data source for the component. Must be a valid <see cref="WeblogPost"/>.
		/// </summary>
		/// <value>The data source as a <see cref="WeblogPost"/>.</value>
		/// <remarks>
		/// If DataSource is not set, the component will automatically locate it's required DataSource based on the implicit
		/// Context of the page it is used on. 
		/// 
		/// The automatic datasource for this compoennt is defined by the <see cref="WeblogControlUtility.GetCurrentWeblogPost"/> method.
		/// 
		/// If this component is implicitly required to have a Weblog as it's DataSource on a blog page, but a valid <see cref="WeblogPost"/>
		/// is not located, the component will automatically make itself invisible.
		/// </remarks>
		public override object DataSource
		{
			// Lazily resolves the post from the page context on first read; a null result is not
			// cached, so the lookup repeats on every read until a post is found.
			get
			{
				if (null == this._weblogPost)
				{
					this._weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
				}

				return this._weblogPost;
			}

			set
			{
                if (value is WeblogPost)
                {
                    WeblogPost post = value as WeblogPost;

                    // Only posts and articles can be favourited here; comments, trackbacks and
                    // other types are rejected.
                    if (post.BlogPostType != BlogPostType.Article && post.BlogPostType != BlogPostType.Post)
                    {
                        throw new InvalidCastException("DataSource must be a valid WeblogPost of type Post or Article");
                    }

                    this._weblogPost = post;
                }
                else
                {
                    // Assigning null also throws, so the context lookup cannot be restored by
                    // clearing the value.
                    throw new InvalidCastException("DataSource must be a valid WeblogPost object");
                }
			}
		}
	}
}
