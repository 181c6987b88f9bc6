/*
 * Turns a video page URL into embed markup. The id captured by the viewer regex goes into an
 * object/embed block, and when a Page handles the request the block is emitted through a script
 * include so it is inserted on the client, with the raw markup kept as a noscript fallback.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace CommunityServer.Components
{
	public class RevverFileViewer : WebVideoFileViewer
	{
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/revver.gif";
		}

		public override string GetRenderedViewer(System.Uri url, int width, int height)
		{
			Regex regex = CSRegex.RevverFileViewerRegex();
			Match m = regex.Match(url.ToString());

			if(m.Success)
			{
				// If either size is zero or negative, both are replaced, so width 0 with height
				// 300 becomes 480 by 392.
				if (width <= 0 || height <= 0)
				{
					width = 480;
					height = 392;
				}
				
				string markup = String.Format("<object width=\"{1}\" height=\"{2}\" data=\"http://flash.revver.com/player/1.0/player.swf?mediaId={0}\" type=\"application/x-shockwave-flash\"><param name=\"Movie\" value=\"http://flash.revver.com/player/1.0/player.swf?mediaId={0}\"></param><param name=\"FlashVars\" value=\"allowFullScreen=true\"></param><param name=\"AllowFullScreen\" value=\"true\"></param></param><embed type=\"application/x-shockwave-flash\" src=\"http://flash.revver.com/player/1.0/player.swf?mediaId={0}\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" flashvars=\"allowFullScreen=true\" allowfullscreen=\"true\" height=\"{2}\" width=\"{1}\"></embed></object>", m.Groups[1].Value, width, height);

				CSContext csContext = CSContext.Current;

				Page page = null;
				if(csContext.Context != null)
					page = csContext.Context.Handler as Page;

				if(page != null)
				{
					// A GUID-based id keeps several viewers on one page from targeting the same
					// div.
					string id = ("video_" + Guid.NewGuid().ToString());
					StringBuilder sb = new StringBuilder();

					sb.Append("<script type=\"text/javascript\" src=\"");
					sb.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(RevverFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
					sb.Append("\"></script>");

					sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", id, markup);

					sb.Append("<script type=\"text/javascript\">\n");
					sb.Append("cs_setInnerHtml('");
					sb.Append(id);
					sb.Append("','");
					sb.Append(JavaScript.Encode(markup.ToString()));
					sb.Append("');");
					sb.Append("\n</script>");

					return sb.ToString();
				}

				return markup;
			}
			else
			{
				// A URL the regex does not match renders nothing.
				return string.Empty;
			}
		}
	}
}
