/*
 * Renders one gallery picture as HTML for the browseable list. RenderHTML reads the link-type and
 * image-size dropdowns that GalleryBrowseableContainer stores in CSContext.Current.Items, so the
 * output follows the user's current selections. When those entries are missing, it falls back to a
 * details-page link around a thumbnail. PreviewHTML always uses the thumbnail, whatever the
 * selections are.
 */
using System;
using System.Configuration.Provider;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using CommunityServer.Configuration;


namespace CommunityServer.Galleries.Providers
{
    public class GalleryBrowseableItem : ApplicationBrowseableListItem
    {
        private GalleryPost _picture;

        public GalleryBrowseableItem(GalleryPost picture, string parentCategoryIds)
            : base(picture, parentCategoryIds)
        {
            _picture = picture;
        }

        public override string RenderHTML
        {
            get
            {
                string linkOpen;
                string linkClose;

                // "Details" is used when no link-type dropdown was registered in this request.
                string linkType = "Details";
                if (CSContext.Current.Items["GalleryBrowseableList.LinkType"] != null)
                    linkType = ((DropDownList)CSContext.Current.Items["GalleryBrowseableList.LinkType"]).SelectedValue;

                switch (linkType)
                {
                    case "Details":
                        linkOpen = "<a href=\"" + GalleryUrls.Instance().ViewPicture(_picture.Gallery.ApplicationKey, _picture) + "\" target=\"_blank\">";
                        linkClose = "</a>";
                        break;

                    case "Original":
						linkOpen = "<a href=\"" + GalleryUrls.Instance().PictureUrl(_picture) + "\" target=\"_blank\">";
						linkClose = "</a>";
                        break;

                    case "None":
                        linkOpen = "";
                        linkClose = "";
                        break;

                    // Any unrecognised value gets the same details-page link as "Details".
                    default:
                        linkOpen = "<a href=\"" + GalleryUrls.Instance().ViewPicture(_picture.Gallery.ApplicationKey, _picture) + "\" target=\"_blank\">";
                        linkClose = "</a>";
                        break;
                }

                GalleryImageType imageType = GalleryImageType.Thumbnail;
                if (CSContext.Current.Items["GalleryBrowseableList.ImageSize"] != null)
                    imageType = (GalleryImageType)Enum.Parse(typeof(GalleryImageType), ((DropDownList)CSContext.Current.Items["GalleryBrowseableList.ImageSize"]).SelectedValue, true);

                string linkImage;
                switch (imageType)
                {
                    // Each size except Original maps to one of the gallery's image settings, which
                    // ImageHandling.GetPictureUrl turns into a URL.
                    case GalleryImageType.SecondaryThumbnail:
                        linkImage = "<img src=\"" + ImageHandling.GetPictureUrl(_picture, _picture.Gallery.GetSecondaryThumbnailSettings()) + "\" border=\"0\">";
                        break;

                    case GalleryImageType.Slideshow:
                        linkImage = "<img src=\"" + ImageHandling.GetPictureUrl(_picture, _picture.Gallery.GetSlideshowSettings()) + "\" border=\"0\">";
                        break;

                    case GalleryImageType.Details:
                        linkImage = "<img src=\"" + ImageHandling.GetPictureUrl(_picture, _picture.Gallery.GetPictureDetailsSettings()) + "\" border=\"0\">";
                        break;

                    case GalleryImageType.Original:
						// Original uses the direct picture URL, the same one the "Original" link
						// type points to.
						linkImage = "<img src=\"" + GalleryUrls.Instance().PictureUrl(_picture) + "\" border=\"0\">";
						break;

                    // Thumbnail, like any other value, uses the gallery's thumbnail settings.
                    default:
                        linkImage = "<img src=\"" + ImageHandling.GetPictureUrl(_picture, _picture.Gallery.GetThumbnailSettings()) + "\" border=\"0\">";
                        break;
                }

                // Example: link type "None" with Slideshow returns only the img tag. "Details"
                // with Thumbnail wraps the thumbnail in an anchor to the picture's view page that
                // opens in a new window.
                return
                    linkOpen + linkImage + linkClose;
            }
        }

        public override string PreviewHTML
        {
            get
            {
                return String.Format("<img src=\"{0}\" border=\"0\" />", ImageHandling.GetPictureUrl(_picture, _picture.Gallery.GetThumbnailSettings()));
            }
        }
    }
}
