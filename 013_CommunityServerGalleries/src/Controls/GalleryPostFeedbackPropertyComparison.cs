/*
 * Gives a property comparison control a gallery post taken from the current feedback context. The
 * post is resolved once through GalleryControlUtility and then cached in a field. The setter
 * accepts only a GalleryPost whose type is Comment or Trackback. Any other value, including null
 * or a post of another type, raises an InvalidCastException.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryPostFeedbackPropertyComparison : PropertyComparisonBase
    {
        private GalleryPost _galleryPost;

        public override object DataSource
        {
            get
            {
                // Only a non-null result is cached, so a failed lookup is repeated on every read.
                if (_galleryPost == null)
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPostFeedback(this);

                return _galleryPost;
            }
            set
            {
                if (value is GalleryPost)
                {
                    GalleryPost post = value as GalleryPost;
                    if (post.GalleryPostType != GalleryPostType.Comment && post.GalleryPostType != GalleryPostType.Trackback)
                        throw new InvalidCastException("DataSource must be a valid GalleryPost of type Comment or Trackback");

                    _galleryPost = post;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid GalleryPost object");
            }
        }
    }
}
