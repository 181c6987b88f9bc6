/*
 * Condition control that is true when the current file post's attachment resolves to a chosen
 * media type. Result takes the post from DataSource and asks FileViewers for the attachment's
 * media type under ViewType. It then compares that type with MediaType; both settings live in view
 * state.
 */
using System;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI;

namespace CommunityServer.MediaGalleries.Controls
{
    public class MediaGalleryPostViewerMediaTypeCondition
        : ConditionBase
    {
        private MediaGalleryPost _post;
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public virtual object DataSource
        {
            get
            {
                // A null lookup is not kept, so the current post is looked up again on the next
                // access.
                if (this._post == null)
                    this._post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
                return this._post;
            }
            set
            {
                if (value is MediaGalleryPost)
                {
                    MediaGalleryPost post = value as MediaGalleryPost;
                    // Only File posts may be assigned; null, comments and other objects throw
                    // InvalidCastException.
                    if (post.MediaGalleryPostType == MediaGalleryPostType.File)
                        this._post = post;
                    else
                        throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
                }
                else
                    throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
            }
        }

        public FileViewType ViewType
        {
            // Defaults to View when never set.
            get { return (FileViewType)(this.ViewState["ViewType"] ?? FileViewType.View); }
            set { this.ViewState["ViewType"] = value; }
        }

        /// <summary>
        /// Gets or sets the type of the media.
        /// </summary>
        /// <value>The type of the media.</value>
        public PostMediaType MediaType
        {
            // Defaults to None, so an unset condition matches only attachments whose media type
            // resolves to None.
            get { return (PostMediaType)(this.ViewState["MediaType"] ?? PostMediaType.None); }
            set { this.ViewState["MediaType"] = value; }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        public override bool Result
        {
            get
            {
                MediaGalleryPost post = this.DataSource as MediaGalleryPost;
                // A missing post or attachment makes the condition false instead of throwing.
                if (post == null || post.Attachment == null)
                    return false;

                return FileViewers.GetMediaType(post.Attachment, this.ViewType) == this.MediaType;
            }

        }
    }
}
