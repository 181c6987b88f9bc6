/*
 * Binds the thread subscription toggle to a gallery image post. DataSource returns a post that was
 * assigned to it, or else, on first read, the current gallery post looked up through
 * GalleryControlUtility, which is then cached.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryPostSubscriptionToggleButton : ThreadSubscriptionToggleButton
    {
        private GalleryPost _galleryPost;
        public override object DataSource
        {
            get
            {
                if (_galleryPost == null)
                {
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
                }

                return _galleryPost;
            }
            set
            {
                if (value is GalleryPost)
                {
                    GalleryPost ccValue = value as GalleryPost;
                    // Unlike the feedback controls, only Image posts are accepted. Comments and
                    // trackbacks throw InvalidCastException, as does any non-GalleryPost value.
                    if (ccValue.GalleryPostType != GalleryPostType.Image)
                        throw new InvalidCastException("DataSource must be a valid GalleryPost of type Image");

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
