/*
 * Renders videos hosted on external sites from their URL: a preview shows a fixed local image, and
 * a full view emits a flash embed for the video id found in the URL. The abstract base handles the
 * preview and media type. Each subclass supplies the preview image path and builds the embed from
 * its own regex. Files held in central storage are not handled; those overloads return empty
 * results.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace CommunityServer.Components
{
	public abstract class WebVideoFileViewer : IFileViewer
	{
		public abstract string GetPreviewImageUrl();

		public string Render(ICentralizedFile file, FileViewType viewType, int width, int height)
		{
			return string.Empty;
		}

		/// <summary>
		/// Preview needs a current HTTP context to resolve the ~ path and returns an empty string
		/// without one; every other view type goes to GetRenderedViewer.
		/// </summary>
		public string Render(Uri url, FileViewType viewType, int width, int height)
		{
			if (viewType == FileViewType.Preview)
			{
				HttpContext context = HttpContext.Current;

				if (context != null)
					return Globals.ResizeImageHtml(context.Response.ApplyAppPathModifier(GetPreviewImageUrl()), height, width, true);
				
				return string.Empty;
			}
			
			return GetRenderedViewer(url, width, height);
		}
		
		public PostMediaType GetMediaType(ICentralizedFile file, FileViewType viewType)
		{
			return PostMediaType.Empty;
		}

		/// <summary>
		/// Preview is an image, any other view a video.
		/// </summary>
		public PostMediaType GetMediaType(Uri url, FileViewType viewType)
		{
			if(viewType == FileViewType.Preview)
				return PostMediaType.Image;
			
			return PostMediaType.Video;
		}

		public abstract string GetRenderedViewer(Uri url, int width, int height);
	}

	public class GoogleVideoFileViewer : WebVideoFileViewer
	{		
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/googlevideo.gif";
		}

		public override string GetRenderedViewer(Uri url, int width, int height)
		{
			// Group 1 of the match is the video id; a URL that does not match gives an empty
			// string.
			if (CSRegex.GoogleVideoFileViewerRegex().Match(url.ToString()) is Match m && m.Success)
			{
				// Either size not positive switches both to the defaults, 400 by 326.
				if (width <= 0 || height <= 0)
				{
					width = 400;
					height = 326;
				}

				string embed = string.Format("<embed style=\"width:{1}px; height:{2}px;\" type=\"application/x-shockwave-flash\" src=\"http://video.google.com/googleplayer.swf?docId={0}\" flashvars=\"\"> </embed>", m.Groups[1].Value, width, height);

				CSContext csContext = CSContext.Current;
				Page p = null;

				if (csContext.Context != null)
					p = csContext.Context.Handler as Page;

				// Only when the handler is a page: the embed goes inside a noscript in a container
				// div, and a script from the assembly's embedded resource writes the
				// JavaScript-encoded markup into that div with cs_setInnerHtml.
				if (p != null)
				{
					// A new GUID per call keeps container ids unique when several videos appear on
					// one page.
					string containerID = "video_" + Guid.NewGuid().ToString();

					StringBuilder sb = new StringBuilder();
					sb.Append("<script type=\"text/javascript\" src=\"");
					sb.Append(Globals.FullPath(p.ClientScript.GetWebResourceUrl(typeof(GoogleVideoFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
					sb.Append("\"></script>");
					sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", containerID, embed);
					sb.Append("<script type=\"text/javascript\">\n");
					sb.Append("cs_setInnerHtml('");
					sb.Append(containerID);
					sb.Append("','");
					sb.Append(JavaScript.Encode(embed.ToString()));
					sb.Append("');");
					sb.Append("\n</script>");

					return sb.ToString();
				}
			
				// Without a page handler, the bare embed is returned.
				return embed;
			}

			return string.Empty;
		}
	}

	public class GoFishFileViewer : WebVideoFileViewer
	{
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/gofish.gif";
		}

		public override string GetRenderedViewer(Uri url, int width, int height)
		{
			// Same flow as the other viewer: group 1 is the id, and a non-matching URL gives an
			// empty string.
			if (CSRegex.GoFishFileViewerIdRegex().Match(url.ToString()) is Match m && m.Success)
			{
				// Defaults are 448 by 336 when either size is not positive.
				if (width <= 0 || height <= 0)
				{
					width = 448;
					height = 336;
				}

				string embed = string.Format("<embed src=\"http://www.gofish.com/player/fwplayer.swf\" width=\"{0}\" height=\"{1}\" align=\"middle\" quality=\"high\" bgcolor=\"#000000\" allowScriptAccess=\"false\" type=\"application/x-shockwave-flash\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" FlashVars=\"&loc=blog&gf=true&ns=false&fs=false&gfid={2}&c=grey&autoPlay=false&getAd=false&wm=false&ct=true&tb=false&svr=www.gofish.com\"></embed>", width, height, m.Groups[1].Value);

				CSContext csContext = CSContext.Current;
				Page p = null;

				if (csContext.Context != null)
					p = csContext.Context.Handler as Page;

				if (p != null)
				{
					string containerID = "video_" + Guid.NewGuid().ToString();

					StringBuilder sb = new StringBuilder();
					sb.Append("<script type=\"text/javascript\" src=\"");
					sb.Append(Globals.FullPath(p.ClientScript.GetWebResourceUrl(typeof(GoFishFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
					sb.Append("\"></script>");
					sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", containerID, embed);
					sb.Append("<script type=\"text/javascript\">\n");
					sb.Append("cs_setInnerHtml('");
					sb.Append(containerID);
					sb.Append("','");
					sb.Append(JavaScript.Encode(embed.ToString()));
					sb.Append("');");
					sb.Append("\n</script>");

					return sb.ToString();
				}

				return embed;
			}

			return string.Empty;
		}
	}

}
