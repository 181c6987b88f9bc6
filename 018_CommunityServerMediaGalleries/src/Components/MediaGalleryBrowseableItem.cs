/*
 * Renders one media gallery post for the browseable list. RenderHTML turns the post into
 * insertable content sized by the width and height boxes that MediaGalleryBrowseableContainer
 * stored in CSContext.Current.Items, and PreviewHTML gives a fixed small icon.
 */
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGalleryBrowseableItem : ApplicationBrowseableListItem
    {
        private MediaGalleryPost _post;

        public MediaGalleryBrowseableItem(MediaGalleryPost post, string parentCategoryIds) : base(post, parentCategoryIds)
        {
            _post = post;
        }

        public override string RenderHTML
        {
            get
            {
                // Zero means no size; a value stays zero when its box is missing, blank or not a
                // whole number, because parse errors are swallowed.
                int width = 0;
                int height = 0;

                if (CSContext.Current.Items["MediaGalleryBrowseableList.ItemWidth"] != null)
                {
                    try
                    {
                        width = int.Parse(((TextBox)CSContext.Current.Items["MediaGalleryBrowseableList.ItemWidth"]).Text);
                    }
                    catch
                    {
                    }
                }

                if (CSContext.Current.Items["MediaGalleryBrowseableList.ItemHeight"] != null)
                {
                    try
                    {
					
                        height = int.Parse(((TextBox)CSContext.Current.Items["MediaGalleryBrowseableList.ItemHeight"]).Text);
                        					
                    }
                    catch
                    {
                    }
                }
			
                // Images are rendered directly. Other media become a [View:...] token: width 320
                // with a blank height gives "[View:url:320:0]", and with both at zero the result
                // is just "[View:url]".
                if (FileViewers.GetMediaType(_post.Attachment, FileViewType.HighRes) == PostMediaType.Image)
                    return (FileViewers.Render(_post.Attachment, FileViewType.HighRes, width, height));
                else if (width > 0 || height > 0)
                    return "[View:" + _post.Attachment.Url + ":" + width.ToString() + ":" + height.ToString() + "]";
                else
                    return "[View:" + _post.Attachment.Url + "]";
            }
        }

        public override string PreviewHTML
        {
            get
            {
                // The preview size is fixed at 64 by 64 and ignores the size boxes.
                return FileViewers.Render(_post.Attachment, FileViewType.IconSmall, 64, 64);
            }
        }
    }
}
