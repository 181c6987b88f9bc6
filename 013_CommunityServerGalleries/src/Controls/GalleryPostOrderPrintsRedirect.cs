/*
 * Renders a hidden HTML form that posts the current image to an external print-ordering cart, plus
 * a script that submits it shortly after the page loads. DataSource resolves the gallery post from
 * the page when none is set, and BindDefaultContent hides the control when no post is available.
 * The form carries absolute URLs for the full picture, its thumbnail and a return page, built from
 * the current request's scheme, host and port. It also carries a pixel size taken from the query
 * string.
 */
using System;
using System.Text;
using CommunityServer.Controls;
using CommunityServer.Components;

using System.Web.UI;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryPostOrderPrintsRedirect : WrappedContentBase
    {
        /// <summary>
        /// Filled lazily from the page on the first read of DataSource. A null result is looked up
        /// again on the next read.
        /// </summary>
        GalleryPost _galleryPost = null;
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
                // Only image posts are accepted. A gallery post of another type, or any other
                // object, throws InvalidCastException.
                if (value is GalleryPost)
                {
                    GalleryPost g = value as GalleryPost;
                    if (g.GalleryPostType != GalleryPostType.Image) throw new InvalidCastException("DataSource must be a valid GalleryPost of type Image");
                    _galleryPost = g;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid GalleryPost object");
            }
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            GalleryPost post = this.DataSource as GalleryPost;
            if (post == null)
            {
                AutomatedVisible = false;
                return;
            }
            Gallery gallery = post.Gallery ?? CommunityServer.Galleries.Galleries.GetGallery(post.SectionID);
            CommunityServer.Components.CSContext csContext = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            string gappKey = gallery.ApplicationKey;
            int postId = post.PostID;
            // The query string can override the dimensions sent with the image. 768 and 1024 are
            // the fallbacks passed to GetIntFromQueryString.
            int height = csContext.GetIntFromQueryString("Height", 768);
            int width = csContext.GetIntFromQueryString("Width", 1024);

            // The cart's return address is the gallery view, not the picture page.
            string rtUrl = MakeAbsoluteUrl(GalleryUrls.Instance().ViewGallery(gappKey));
            string imageForPrintsUrl = MakeAbsoluteUrl(GalleryUrls.Instance().PictureUrl(gappKey, postId));
            string thumbnailForPrintsUrl = MakeAbsoluteUrl(GalleryUrls.Instance().ThumbnailURL(gappKey, postId));

            StringBuilder sb = new StringBuilder();
            sb.Append("<form id=\"sflyc4p\" name=\"sflyc4p\" action=\"http://www.shutterfly.com/c4p/UpdateCart.jsp\" method=\"post\">");

            // AddHiddenInput to the elements required for shutterfly image form (see: http://www.shutterfly.com/mfy/c4pdevwiki)
            AddInput(sb, "addim", "1");
            AddInput(sb, "protocol", "SFP,100");
            AddInput(sb, "pid", "C4PP");
            AddInput(sb, "psid", "GALL");
            AddInput(sb, "referid", "gallery");

            // AddHiddenInput to the elements required for the shutterfly image itself
            AddInput(sb, "returl", rtUrl);
            AddInput(sb, "imraw-1", imageForPrintsUrl);
            AddInput(sb, "imrawheight-1", height.ToString());
            AddInput(sb, "imrawwidth-1", width.ToString());
            AddInput(sb, "imthumb-1", thumbnailForPrintsUrl);
            AddInput(sb, "imbkprnta-1", "");

            // AddHiddenInput the submit button
            sb.Append("<input type=\"submit\" style=\"visibility: hidden; position: absolute;\" />");

            sb.Append("</form>\n");

            // AddHiddenInput JavaScript To Submit The Form after a second's delay.
            sb.Append("<script type=\"text/javascript\" >\n// <![CDATA[\n");
            sb.Append("window.setTimeout(new Function('document.getElementById(\\'sflyc4p\\').submit();'), 999);");
            sb.Append("\n// ]]>\n</script>\n");

            // The whole form and script are added as one literal control inside the wrapper.
            control.Controls.Add(new LiteralControl(sb.ToString()));
        }

        private void AddInput(StringBuilder markup, string name, string value)
        {
            // <input type="hidden" name="$name" value="$value" />
            markup.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", name, value);
        }

        private string MakeAbsoluteUrl(string relativeUrl)
        {
            Uri currentUri = Context.Request.Url;
            
            // Only the scheme, host and port of the current request are kept, and the relative URL
            // becomes the whole path. For example, scheme http, host "example", port 8080 and
            // "/gallery/p.aspx" combine into one absolute address on that host and port.
            UriBuilder b = new UriBuilder(currentUri.Scheme, currentUri.Host, currentUri.Port, relativeUrl);
                
            return b.ToString();
        }
    }
}
