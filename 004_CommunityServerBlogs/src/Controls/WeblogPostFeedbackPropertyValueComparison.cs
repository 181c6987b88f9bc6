/*
 * Condition control whose data source is one blog feedback item (a comment, personal comment or
 * trackback), so property comparisons run against that post.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogPostFeedbackPropertyValueComparison : CommunityServer.Controls.PropertyValueComparisonBase
	{
		private CommunityServer.Blogs.Components.WeblogPost _dataSource;
        public override object DataSource
		{
			get
			{
			    // When nothing was set, the current feedback post is fetched; a null result is not
			    // cached, so the fetch runs again on the next read.
			    if(_dataSource == null)
				    _dataSource = WeblogControlUtility.Instance().GetCurrentWeblogPostFeedback(this);
				return( _dataSource );
			}
			set
			{
				// A null value fails this test and gets the general exception. A WeblogPost of any
				// other type is rejected with the more specific message.
				if( value is CommunityServer.Blogs.Components.WeblogPost )
				{
					CommunityServer.Blogs.Components.WeblogPost post = value as CommunityServer.Blogs.Components.WeblogPost;
					if(post.BlogPostType == BlogPostType.Comment || post.BlogPostType == BlogPostType.PersonalComment || post.BlogPostType == BlogPostType.Trackback)
					{
						_dataSource = post;
					}
					else
					{
						throw new InvalidCastException("DataSource must be a valid WeblogPost of type Comment, PersonalComment, or Trackback");
					}
				}
				else
				{
					throw new InvalidCastException( "DataSource must be a valid WeblogPost object" );
				}
			}
		}
	}
}
