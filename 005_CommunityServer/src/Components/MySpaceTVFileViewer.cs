/*
 * Builds the HTML for an embedded video player from a video page URL. It supplies a fixed preview
 * image path and, when the URL matches the viewer's regular expression, returns either a plain
 * embed tag or, inside an ASP.NET page request, a script that writes that tag into a uniquely
 * named div. A URL that does not match yields an empty string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using CommunityServer;

namespace CommunityServer.Components
{
	public class MySpaceTVFileViewer : WebVideoFileViewer
	{
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/myspacetv.gif";
		}

		public override string GetRenderedViewer(Uri url, int width, int height)
		{
			Match m = CSRegex.MySpaceTVFileViewerRegex().Match(url.ToString());
			if (m.Success)
			{
				// A zero or negative value in either dimension replaces both, so a request for 300
				// x 0 becomes 430 x 346 rather than keeping the 300.
				if (width <= 0 || height <= 0)
				{
					//default to 430 x 346
					width = 430;
					height = 346;
				}

				// The first capture group of the match supplies the video identifier placed in the
				// flashvars.
				string html = string.Format("<embed src=\"http://lads.myspace.com/videos/vplayer.swf\" flashvars=\"m={0}&v=2&type=video\" type=\"application/x-shockwave-flash\" width=\"{1}\" height=\"{2}\"></embed>", m.Groups[1].Value, width, height);

				CSContext context = CSContext.Current;
				Page page = null;
				if (context.Context != null)
				{
					page = context.Context.Handler as Page;
				}

				// Without an HTTP context, or when the handler is not a Page, the plain embed is
				// returned, since the script resource URL comes from the page's ClientScript.
				if (page != null)
				{
					// We don't want this to run in a static context, so we add the overhead of inserting the html with a script
					// if the player is being rendered in a static environment.

					string id = "video_" + Guid.NewGuid().ToString();
					StringBuilder sb = new StringBuilder();
					sb.Append("<script type=\"text/javascript\" src=\"");
					sb.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(MySpaceTVFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
					sb.Append("\"></script>");
					// The noscript copy keeps the raw embed for clients without scripts. A new
					// GUID in the id keeps two players on one page from targeting the same div.
					sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", id, html);
					sb.Append("<script type=\"text/javascript\">\n");
					sb.Append("cs_setInnerHtml('");
					sb.Append(id);
					sb.Append("','");
					// The markup is encoded because it sits inside a single-quoted JavaScript
					// string literal.
					sb.Append(JavaScript.Encode(html.ToString()));
					sb.Append("');");				  
					sb.Append("\n</script>");

					return sb.ToString();
				}
				return html;
			}
			return string.Empty;
		}

	}
}
