/*
 * Value-comparison control bound to a media gallery comment post. While none is held, the getter
 * fetches the current feedback post from MediaGalleryControlUtility and keeps the first non-null
 * result. The setter accepts only a MediaGalleryPost of type Comment and throws
 * InvalidCastException for null, other objects or file posts.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Caching;
using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostFeedbackPropertyValueComparison
		: PropertyValueComparisonBase
	{
		private MediaGalleryPost _postComment = null;

		public override object DataSource
		{
			get
			{
				if (this._postComment == null)
					this._postComment = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostFeedback(this);
				return this._postComment;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					if (post.MediaGalleryPostType == MediaGalleryPostType.Comment)
						this._postComment = post;
					else
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type Comment");
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}
	}
}
