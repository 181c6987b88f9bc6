/*
 * Renders a YouTube link as a Flash embed tag. The URL must match CSRegex.YouTubeFileViewerRegex,
 * whose first capture group is the video code; otherwise the result is an empty string. Inside an
 * ASP.NET page, the embed is written by insertmarkup.js into a uniquely named div, and a noscript
 * copy shows it when script is off. Outside a page, the bare embed string is returned.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
    public class YouTubeFileViewer : WebVideoFileViewer
    {
        #region WebFileViewerBase Members

        public override string GetPreviewImageUrl()
        {
            return "~/utility/images/youtube.gif";
        }

        public override string GetRenderedViewer(Uri url, int width, int height)
        {
            Match match = CSRegex.YouTubeFileViewerRegex().Match(url.ToString());

            if (match.Success)
            {
                // If either size is zero or negative, both are replaced; for example, width 0 and
                // height 300 become 425 by 355.
                if (width <= 0 || height <= 0)
                {
                    width = 425;
                    height = 355;
                }

                string videoCode = String.Format("<embed src=\"http://www.youtube.com/v/{0}&rel=1\" type=\"application/x-shockwave-flash\" wmode=\"transparent\" width=\"{1}\" height=\"{2}\"></embed>", match.Groups[1].Value, width, height);

                // render, or encode to load with insertmarkup
                CSContext context = CSContext.Current;

                // This function requires a page, so if we don't have a context, or we're not in a page, we return just the raw text
                Page page = null;

                // With no HTTP context, or a handler that is not a Page, page stays null and the
                // raw embed is returned.
                if (context.Context != null)
                    page = context.Context.Handler as Page;

                if (page != null)
                {
                    // register insertmarkup.js
                    string elementId = "video_" + System.Guid.NewGuid().ToString();

                    StringBuilder sb = new StringBuilder();
                    sb.Append("<script type=\"text/javascript\" src=\"");
                    // The web resource URL for insertmarkup.js is made absolute with
                    // Globals.FullPath.
                    sb.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(YouTubeFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
                    sb.Append("\"></script>");
                    sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", elementId, videoCode);
                    sb.Append("<script type=\"text/javascript\">\n");
                    sb.Append("cs_setInnerHtml('");
                    sb.Append(elementId);
                    sb.Append("','");
                    // The embed is encoded because it goes inside a single-quoted JavaScript
                    // string passed to cs_setInnerHtml.
                    sb.Append(JavaScript.Encode(videoCode.ToString()));
                    sb.Append("');");
                    sb.Append("\n</script>");

                    return sb.ToString();
                }
                else
                {
                    return videoCode;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
