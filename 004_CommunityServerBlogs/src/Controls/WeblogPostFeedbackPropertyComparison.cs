using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Use this control to compare values of Comments and Trackbacks.
    /// </summary>
	public class WeblogPostFeedbackPropertyComparison : PropertyValueComparisonBase
	{
		private WeblogPost _dataSource;

        /// <summary>
        /// Gets the data source for this data item.  A WeblogPost Object with type of Comment, PersonalComment, or Trackback.
        /// </summary>
		public override object DataSource
		{
			get
            {
                // Resolved lazily from the surrounding control context. A null result is looked up
                // again on the next read.
                if (_dataSource == null)
                {
                    _dataSource = WeblogControlUtility.Instance().GetCurrentWeblogPostFeedback(this);
                }
				return _dataSource;
			}
			set
            {
                // Only feedback types are accepted: Comment, PersonalComment and Trackback. Null
                // is rejected as well.
                if (value is WeblogPost)
                {
                    WeblogPost post = value as WeblogPost;

                    if (post.BlogPostType != BlogPostType.Comment
                        && post.BlogPostType != BlogPostType.PersonalComment
                        && post.BlogPostType != BlogPostType.Trackback)
                    {
                        throw new InvalidCastException("DataSource must be a valid WeblogPost of type Comment, PersonalComment, or Trackback");
                    }

                    _dataSource = post;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid WeblogPost object");
                }
			}
		}
	}
}
