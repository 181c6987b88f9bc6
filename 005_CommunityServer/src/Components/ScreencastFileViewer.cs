/*
 * Renders linked screencast videos by fetching the page at the URL, pulling an embed snippet, its
 * size and a thumbnail URL out of the HTML with regular expressions, and caching that result per
 * URL. GetRenderedViewer turns the info into markup: a thumbnail link that opens the embed code in
 * a popup, a resized image when the embed is only an image, or a plain "click to play" link when
 * nothing usable was found. The popup path needs the current handler to be a Page so the client
 * script resource URL can be resolved.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
    public class ScreencastFileViewer : WebVideoFileViewer
    {
        /// <summary>
        /// Fixed preview image for screencast files, as an application-relative path.
        /// </summary>
        public override string GetPreviewImageUrl()
        {
            return "~/utility/images/screencast.gif";
        }

        /// <summary>
        /// Result of scraping a screencast page; fields keep their empty or zero defaults when an
        /// extraction step finds nothing.
        /// </summary>
        public class ScreencastVideoInfo
        {
            public string EmbedCode = String.Empty;

            public bool IsImage = false;
            public int Width = 0;
            public int Height = 0;

            public string ThumbnailUrl = String.Empty;            
        }

        /// <summary>
        /// Cached per URL under "ScreencastVideoInfo:" plus the URL, with both cache durations set
        /// to 60 times CSCache.SecondFactor. The loader swallows every exception, so a timeout,
        /// HTTP error or unmatched page yields an info object with empty EmbedCode, which
        /// GetRenderedViewer treats as the fallback case.
        /// </summary>
        public ScreencastVideoInfo GetVideoInfo(string url)
        {
            return CSCache<ScreencastVideoInfo>.Get("ScreencastVideoInfo:" + url, (int)CSCache.SecondFactor * 60, (int)CSCache.SecondFactor * 60, delegate()
                {
                    ScreencastVideoInfo videoInfo = new ScreencastVideoInfo();

                    try
                    {
                        System.Net.HttpWebRequest request = Valbeto.Common.Components.TRequest.CreateRequest(url);

                        // A ten-second timeout bounds how long a slow remote host can hold the
                        // request.
                        request.Timeout = 10000;

                        using (System.Net.WebResponse response = request.GetResponse())
                        {
                            using (System.IO.Stream stream = response.GetResponseStream())
                            {
                                byte[] buffer;
                                int c;

                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                {
                                    buffer = new byte[32768];
                                    // Reads until Read returns zero, copying each chunk into the
                                    // MemoryStream; at the end buffer is replaced with exactly the
                                    // bytes read, so the decode below covers no leftover scratch
                                    // space.
                                    while (true)
                                    {
                                        c = stream.Read(buffer, 0, buffer.Length);
                                        if (c <= 0)
                                        {
                                            buffer = ms.ToArray();
                                            break;
                                        }
                                        ms.Write(buffer, 0, c);
                                    }
                                }

                                string responseString = System.Text.Encoding.UTF8.GetString(buffer);

                                // Group 1 of the embed regex holds HTML-encoded markup, which is
                                // decoded before the size and URL regexes run against it.
                                Match match = CSRegex.ScreencastEmbedCodeRegex().Match(responseString);

                                if (match.Success)
                                {
                                    videoInfo.EmbedCode = Globals.HtmlDecode(match.Groups[1].Value);

                                    match = CSRegex.ScreencastWidthHeightRegex().Match(videoInfo.EmbedCode);

                                    if (match.Success)
                                    {
                                        // TryParse leaves Width or Height at 0 on a bad number,
                                        // which later code reads as size unknown.
                                        Int32.TryParse(match.Groups[1].Value, out videoInfo.Width);
                                        Int32.TryParse(match.Groups[2].Value, out videoInfo.Height);
                                    }

                                    // Embed code counts as an image only when it has an img tag
                                    // and no object tag; images take their thumbnail from the src
                                    // attribute, players from the thumbnail regex.
                                    videoInfo.IsImage = videoInfo.EmbedCode.Contains("<img") && !videoInfo.EmbedCode.Contains("<object");

                                    if (!videoInfo.IsImage)
                                    {

                                        match = CSRegex.ScreencastThumbnailUrlRegex().Match(videoInfo.EmbedCode);

                                        if (match.Success)
                                        {
                                            videoInfo.ThumbnailUrl = match.Groups[1].Value;
                                        }
                                    }
                                    else
                                    {
                                        match = CSRegex.ScreencastSrcUrlRegex().Match(videoInfo.EmbedCode);

                                        if (match.Success)
                                        {
                                            videoInfo.ThumbnailUrl = match.Groups[1].Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    return videoInfo;
                });
        }

        /// <summary>
        /// Both EmbedCode and ThumbnailUrl must be present for the thumbnail paths; otherwise a
        /// black box with a link that opens the URL in a new window is built.
        /// </summary>
        public override string GetRenderedViewer(Uri url, int width, int height)
        {
            CSContext context = CSContext.Current;

            System.Web.UI.Page pageForClientScript = null;

            if (context.Context != null)
                pageForClientScript = context.Context.Handler as System.Web.UI.Page;

            ScreencastVideoInfo videoInfo = GetVideoInfo(url.ToString());

            if (!string.IsNullOrEmpty(videoInfo.EmbedCode) && !string.IsNullOrEmpty(videoInfo.ThumbnailUrl))
            {

                // A non-positive width or height from the caller is replaced by the scraped size
                // when both dimensions are known, else by 400 by 255.
                if (width <= 0 || height <= 0)
                {
                    if (videoInfo.Width > 0 && videoInfo.Height > 0)
                    {
                        width = videoInfo.Width;
                        height = videoInfo.Height;
                    }
                    else
                    {
                        width = 400;
                        height = 255;
                    }
                }

                // Without a Page handler the script resource URL cannot be built, so only the
                // resized thumbnail is returned.
                if (pageForClientScript != null)
                {


                    string name = "video_" + Guid.NewGuid().ToString();

                    StringBuilder sb = new StringBuilder();

                    if (!videoInfo.IsImage)
                    {
                        sb.Append("<script type=\"text/javascript\" src=\"");
                        sb.Append(Globals.FullPath(pageForClientScript.ClientScript.GetWebResourceUrl(typeof(ScreencastFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
                        sb.Append("\"></script>");
                        
                        // Fits the thumbnail inside the box while keeping the video's aspect
                        // ratio. Example: box 400 by 255 and video 800 by 600 gives scale
                        // min(255/600, 400/800) = 0.425, so pw = 340 and ph = 255, and the image
                        // is offset (400-340)/2 = 30 pixels from the left and 0 from the top.
                        int pw = width;
                        int ph = height;

                        if (videoInfo.Width > 0 && videoInfo.Height > 0)
                        {
                            float scale = Math.Min((float)height / (float)videoInfo.Height, (float)width / (float)videoInfo.Width);
                            pw = (int)(scale * ((float)videoInfo.Width));
                            ph = (int)(scale * ((float)videoInfo.Height));
                        }

                        sb.AppendFormat("<span style=\"display: block; width: {0}px; height: {1}px; position: relative; overflow: hidden; background-color: #000;\">",
                            width, height);
                        // First anchor holds the scaled thumbnail; its onclick passes the popup
                        // size (the scraped size, or the box size when unknown) and the embed
                        // code, JavaScript-encoded and then HTML-encoded for the attribute, and
                        // returns false so the href is followed only without script.
                        sb.AppendFormat("<a style=\"position: absolute; left: 0px; display: block; width: {0}px; height: {1}px; text-decoration: none; left:{2}px;top:{3}px;text-align: center;\" href=\"{4}\" onclick=\"cs_openAndWriteToWindow('screencast',{5},{6},'{7}');return false;\"><img src=\"{8}\" style=\"width:{0}px;height:{1}px;border-width:0;\" /></a>",
                            pw, ph,
                            (width - pw) / 2, (height - ph) / 2,
                            Globals.HtmlEncode(url.ToString()),
                            videoInfo.Width <= 0 ? width : videoInfo.Width,
                            videoInfo.Height <= 0 ? height : videoInfo.Height,
                            Globals.HtmlEncode(CommunityServer.Components.JavaScript.Encode(videoInfo.EmbedCode)),
                            Globals.HtmlEncode(videoInfo.ThumbnailUrl));
                        // Second anchor covers the box with the play label. Top padding is
                        // height/2 - 42 and the anchor height is cut by the same amount; for
                        // height 255 that gives 85.5 and 169.5, which AppendFormat writes as
                        // decimals.
                        sb.AppendFormat("<a style=\"position: absolute; left: 0px; display: block; width: {0}px; height: {1}px; text-decoration: none; padding-top: {2}px; text-align: center; color: #fff; font-family: Arial,Helvetica; font-size: 12px; font-weight: bold;\" href=\"{3}\" onclick=\"cs_openAndWriteToWindow('screencast',{4},{5},'{6}');return false;\">",
                            width, height - (height * 0.5 - 42), (height * 0.5 - 42), Globals.HtmlEncode(url.ToString()),
                            videoInfo.Width <= 0 ? width : videoInfo.Width,
                            videoInfo.Height <= 0 ? height : videoInfo.Height,
                            Globals.HtmlEncode(CommunityServer.Components.JavaScript.Encode(videoInfo.EmbedCode)));
                        if (pageForClientScript != null)
                            sb.AppendFormat("<img src=\"{0}\" alt=\"{1}\" style=\"border-width: 0;\" />",
                                Globals.HtmlEncode(pageForClientScript.Response.ApplyAppPathModifier("~/utility/images/video-preview.gif")),
                                Globals.HtmlEncode(ResourceManager.GetString("VideoFileViewer_ClickToPlay")));
                        else
                            sb.Append(ResourceManager.GetString("VideoFileViewer_ClickToPlay"));
                        sb.Append("</a></span>");
                    }
                    else
                    {
                        // Image-only embeds are shown as a resized thumbnail with no popup script;
                        // note the height is passed before the width.
                        sb.Append(Globals.ResizeImageHtml(videoInfo.ThumbnailUrl, height, width, true));
                    }

                    return sb.ToString();
                }
                else
                {
                    return Globals.ResizeImageHtml(videoInfo.ThumbnailUrl, height, width, true);
                }
            }
            else
            {
                // Fallback when scraping gave nothing usable: the same black box and play label,
                // but the link simply opens the original URL in a new window.
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("<span style=\"display: block; width: {0}px; height: {1}px; position: relative; overflow: hidden; background-color: #000;\">",
                    width, height);
                sb.AppendFormat("<a style=\"position: absolute; left: 0px; display: block; width: {0}px; height: {1}px; text-decoration: none; padding-top: {2}px; text-align: center; color: #fff; font-family: Arial,Helvetica; font-size: 12px; font-weight: bold;\" href=\"{3}\" target=\"_blank\">",
                    width, height - (height * 0.5 - 42), (height * 0.5 - 42), Globals.HtmlEncode(url.ToString()));
                if (pageForClientScript != null)
                    sb.AppendFormat("<img src=\"{0}\" alt=\"{1}\" style=\"border-width: 0;\" />",
                        Globals.HtmlEncode(pageForClientScript.Response.ApplyAppPathModifier("~/utility/images/video-preview.gif")),
                        Globals.HtmlEncode(ResourceManager.GetString("VideoFileViewer_ClickToPlay")));
                else
                    sb.Append(ResourceManager.GetString("VideoFileViewer_ClickToPlay"));
                sb.Append("</a></span>");

                return sb.ToString();
            }
        }
    }
}
