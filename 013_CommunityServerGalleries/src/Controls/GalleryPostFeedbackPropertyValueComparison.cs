/*
 * Makes the base comparison control work on a gallery feedback post. DataSource returns a Comment
 * or Trackback GalleryPost that was assigned to it. Otherwise, on first read, it fetches the
 * current feedback post through GalleryControlUtility and caches it.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryPostFeedbackPropertyValueComparison : PropertyValueComparisonBase
    {
        private GalleryPost _galleryPost;
        public override object DataSource
        {
            get
            {
                if (_galleryPost == null)
                {
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPostFeedback(this);
                }

                return _galleryPost;
            }
            set
            {
                // Any other post type, or a value that is not a GalleryPost (null included),
                // throws InvalidCastException, so an assigned post is always feedback.
                if (value is GalleryPost)
                {
                    GalleryPost ccValue = value as GalleryPost;
                    if (ccValue.GalleryPostType != GalleryPostType.Comment && ccValue.GalleryPostType != GalleryPostType.Trackback)
                        throw new InvalidCastException("DataSource must be a valid GalleryPost of type Comment or Trackback");

                    _galleryPost = ccValue;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid GalleryPost object");
                }
            }
        }

    }
}
