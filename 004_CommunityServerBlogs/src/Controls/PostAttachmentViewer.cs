using System;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Displays the attachment of the current weblog post.
	/// </summary>
	public class PostAttachmentViewer : WrappedContentBase
	{
		private CommunityServer.Components.PostAttachment _attachment;

		/// <summary>
		/// Gets or sets the DataSource for the PostAttachmentViewer control.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (null == _attachment)
				{
					WeblogPost post = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
					if (null != post && post.HasAttachment)
					{
                        // An attachment already loaded on the post is reused; otherwise it is
                        // fetched by post ID, once per control, because the result is kept.
                        if (post.Attachment != null)
						{
							this._attachment = post.Attachment;
						}
						else
						{
							this._attachment = PostAttachments.GetPostAttachtment(post.PostID);
						}
					}
				}

				return _attachment;
			}
			set
			{
				if (value is PostAttachment)
				{
					this._attachment = value as PostAttachment;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid PostAttachment object");
				}
			}
		}
        /// <summary>
        /// Gets or sets the Width for the PostAttachmentViewer control.
        /// </summary>
        public int Width
        {
            get 
            {
                // Unset Width and Height read as 0; how 0 is treated is left to
                // FileViewers.Render.
                return (int)(ViewState["Width"] ?? 0);
            }
            set { ViewState["Width"] = value; }
        }

        /// <summary>
        /// Gets or sets the Height for the PostAttachmentViewer control.
        /// </summary>
        public int Height
        {
            get
            {
                return (int)(ViewState["Height"] ?? 0);
            }
            set { ViewState["Height"] = value; }
        }
        /// <summary>
        /// Gets or sets the ViewType for the PostAttachmentViewer control.
        /// </summary>
        public FileViewType ViewType
        {
            get
            {
                // Defaults to a thumbnail view when ViewType has never been set.
                return (FileViewType)(ViewState["ViewType"] ?? FileViewType.Thumbnail);
            }
            set { ViewState["ViewType"] = value; }
        }
		
		protected override void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
            PostAttachment attachment = DataSource as PostAttachment;
            // With no attachment, or when the viewer renders nothing, the control hides itself
            // instead of emitting an empty wrapper.
            if (attachment == null)
            {
                this.AutomatedVisible = false;
                return;
            }
            string data = FileViewers.Render(attachment, ViewType, Width, Height);
            if (string.IsNullOrEmpty(data))
            {
                this.AutomatedVisible = false;
                return;
            }

            control.Controls.Add(new LiteralControl(data));
		}
	}
}
