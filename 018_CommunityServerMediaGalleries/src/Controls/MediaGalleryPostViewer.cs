/*
 * Renders one media gallery file post inline. It passes the post's attachment, with the configured
 * view type and size, to the shared file viewers and adds the returned markup as a literal.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostViewer : WrappedContentBase
	{
		private MediaGalleryPost _post;

		public override object DataSource
		{
			get
			{
				// The post is loaded from the current page context on first read and then cached.
				if (_post == null)
				{
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				}

				return _post;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Only posts of type File are accepted, since only those are rendered through
					// file viewers.
					if (post.MediaGalleryPostType != MediaGalleryPostType.File)
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
					
					_post = post;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}

		public int Width
		{
			get
			{
				// Width and Height read as 0 when unset. Their values pass straight to
				// FileViewers.Render.
				return (int)(ViewState["Width"] ?? 0);
			}
			set
			{
				ViewState["Width"] = value;
			}
		}

		public int Height
		{
			get
			{
				return (int)(ViewState["Height"] ?? 0);
			}
			set
			{
				ViewState["Height"] = value;
			}
		}

		public FileViewType ViewType
		{
			get
			{
				return (FileViewType)(ViewState["ViewType"] ?? FileViewType.Auto);
			}
			set
			{
				ViewState["ViewType"] = value;
			}
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			MediaGalleryPost post = this.DataSource as MediaGalleryPost;

			if (post == null || post.Attachment == null)
			{
				AutomatedVisible = false;
				return;
			}
			else
			{
				string i = CommunityServer.Components.FileViewers.Render(post.Attachment, this.ViewType, this.Width, this.Height);
				// An empty render result hides the control, just as a missing post or attachment
				// does.
				if (string.IsNullOrEmpty(i))
				{
					AutomatedVisible = false;
					return;
				}
				else
					control.Controls.Add(new LiteralControl(i));
			}
		}
	}
}
