/*
 * Renders a thumbnail image for a media gallery file post. DataSource holds an assigned File post
 * or, lazily, the current post from context. ImageAlign, ThumbnailSize and BorderWidth are kept in
 * view state. When bound, the control hides itself if there is no post, or no preview URL for the
 * attachment at the chosen size. Otherwise it adds an image whose alternate text is the file's
 * extension.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostThumbnail : WrappedContentBase
	{
		#region Public Properties


		#region ImageAlign

		public ImageAlign ImageAlign
		{
			get
			{ return (ImageAlign)(ViewState["ImageAlign"] ?? ImageAlign.NotSet); }
			set
			{ ViewState["ImageAlign"] = value; }
		}
		#endregion

		#region ThumbnailSize

		public FileThumbnailSize ThumbnailSize
		{
			get
			{ return (FileThumbnailSize)(ViewState["ThumbnailSize"] ?? default(FileThumbnailSize)); }
			set
			{ ViewState["ThumbnailSize"] = value; }
		}
		#endregion

		#region BorderWidth

		[DefaultValue(0)]
		public virtual int BorderWidth
		{
			get
			{ return (int)(ViewState["BorderWidth"] ?? 0); }
			set
			{ ViewState["BorderWidth"] = value; }
		}
		#endregion

		#region DataSource


		private MediaGalleryPost _post = null;

		public override object DataSource
		{
			get
			{
				// The post is fetched once from context and cached. A null result is looked up
				// again on the next read.
				if ( _post == null )
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);

				return _post;
			}
			set
			{
				if ( value is MediaGalleryPost )
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Assigned posts must be of type File. Any other post type, and any non-post
					// value including null, throws InvalidCastException.
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File )
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");

					_post = post;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}
		#endregion

		#endregion

		#region Protected Methods

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			MediaGalleryPost post = DataSource as MediaGalleryPost;
			if ( post == null )
			{
				this.AutomatedVisible = false;
				return;
			}

			// The preview URL is derived from the attachment file name and the chosen
			// ThumbnailSize.
			string path = Globals.GetPreviewImageUrl(post.AttachmentFilename, ThumbnailSize);
			// An empty or null preview path hides the control instead of adding an image.
			if ( string.IsNullOrEmpty(path) )
			{
				this.AutomatedVisible = false;
				return;
			}
			
			CommunityServer.Controls.Image image = new CommunityServer.Controls.Image();
			image.ImageUrl = path;
			image.ImageAlign = this.ImageAlign;
			image.BorderWidth = BorderWidth;
			// The alternate text is the extension returned by Globals.GetExtension for the
			// attachment file name.
			image.AlternateText = Globals.GetExtension(post.AttachmentFilename);
			control.Controls.Add(image);
		}
		#endregion
	}
}
