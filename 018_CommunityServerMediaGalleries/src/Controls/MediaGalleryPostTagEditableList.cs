/*
 * Editable tag list bound to a media gallery file post. The getter looks up the current post
 * through MediaGalleryControlUtility until one is found and then keeps it. The setter accepts only
 * a MediaGalleryPost of type File, so comments, other objects and null raise InvalidCastException.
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
	public class MediaGalleryPostTagEditableList
		: TaggableContentTagEditableList
	{
		private MediaGalleryPost _post = null;

		public override object DataSource
		{
			get
			{
				if (this._post == null)
					this._post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				return this._post;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					if (post.MediaGalleryPostType == MediaGalleryPostType.File)
						this._post = post;
					else
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}
	}
}
