/*
 * Turns a blip.tv page address into embeddable player markup. GetRenderedViewer pulls a page id
 * out of the address and asks GetVideoInfo for the feed and post details. It renders only when a
 * post id was found. GetVideoInfo downloads the page, scrapes those details with regular
 * expressions and keeps the result in CSCache under a key built from the page id. When the current
 * request is handled by a Page, the markup is injected by script with a noscript fallback;
 * otherwise the bare object tag is returned.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using Valbeto.Common;
using TRequest=Valbeto.Common.Components.TRequest;

namespace CommunityServer.Components
{
	/// <summary>
	/// Renders embedded blip.tv videos.
	/// </summary>
	public class BlipTvFileViewer : WebVideoFileViewer
	{
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/bliptv.gif";
		}

		public override string GetRenderedViewer(Uri url, int width, int height)
		{
			var m = CSRegex.BlipTvFileViewerPageIdRegex().Match(url.ToString());

			if (m.Success)
			{
				var info = GetVideoInfo(m.Groups[1].Value);
				if(!string.IsNullOrEmpty(info.PostID))
				{
					// A non-positive width or height replaces both with 400 by 255, so a caller
					// passing only a width still gets the default pair.
					if(width <= 0 || height <= 0)
					{
						width = 400;
						height = 255;
					}

					// Every scraped value is URL-encoded before going into the player query
					// string, in both the data attribute and the movie parameter.
					var markup = string.Format("<object type=\"application/x-shockwave-flash\" data=\"http://blip.tv/scripts/flash/showplayer.swf?enablejs=true&file=http%3A//blip.tv/rss/flash/{0}&feedurl={1}&autostart=false&brandname={2}&brandlink={3}\" width=\"{4}\" height=\"{5}\" allowfullscreen=\"true\"><param name=\"movie\" value=\"http://blip.tv/scripts/flash/showplayer.swf?enablejs=true&file=http%3A//blip.tv/rss/flash/{0}&feedurl={1}&autostart=false&brandname={2}&brandlink={3}\" /><param name=\"quality\" value=\"best\" /></object>"
						, Globals.UrlEncode(info.PostID)
						, Globals.UrlEncode(info.RssUrl)
						, Globals.UrlEncode(info.BrandName)
						, Globals.UrlEncode(info.BrandUrl)
						, width
						, height
					);

					CSContext csg = CSContext.Current;
					Page page = null;

					if (csg.Context != null)
						page = csg.Context.Handler as Page;
					
					if (page != null)
					{
						// A fresh Guid per call keeps container ids distinct when several videos
						// render on one page.
						var containerId = "video_" + Guid.NewGuid().ToString();
						StringBuilder s = new StringBuilder();
						s.Append("<script type=\"text/javascript\" src=\"");
						s.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(BlipTvFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
						s.Append("\"></script>");
						s.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", containerId, markup);
						s.Append("<script type=\"text/javascript\">\n");
						s.Append("cs_setInnerHtml('");
						s.Append(containerId);
						s.Append("','");
						// The markup is JavaScript-encoded so its quotes cannot end the
						// single-quoted string argument passed to cs_setInnerHtml.
						s.Append(JavaScript.Encode(markup.ToString()));
						s.Append("');");
						s.Append("\n</script>");
						return s.ToString();
					}

					return markup;
				}
			}

			// Reached when the address does not match the page-id pattern or the scrape yielded no
			// post id.
			return string.Empty;
		}

		public BlipTvVideoInfo GetVideoInfo(string pageId)
		{
			// The loader delegate downloads and parses the page. Both duration arguments are the
			// same product of CSCache.SecondFactor and 60.
			return CSCache<BlipTvVideoInfo>.Get(
				"BlipTvVideo:" + pageId
				, ((int)CSCache.SecondFactor * 60)
				, ((int)CSCache.SecondFactor * 60)
				, delegate
				      	{
				      		BlipTvVideoInfo info = new BlipTvVideoInfo();
				      		try
				      		{
				      			HttpWebRequest wr = TRequest.CreateRequest("http://blip.tv/file/" + pageId);
				      			wr.Timeout = 10000;

				      			using (WebResponse response = wr.GetResponse())
				      			{
				      				using (Stream s = response.GetResponseStream())
				      				{
				      					byte[] bytes;
				      					using (MemoryStream ms = new MemoryStream())
				      					{
				      						byte[] b = new byte[32768];
				      						// The response is copied in 32 KB blocks until Read
				      						// returns zero, then decoded as UTF-8 in one piece.
				      						while (true)
				      						{
				      							int r = s.Read(b, 0, b.Length);
				      							if (r <= 0)
				      							{
				      								bytes = ms.ToArray();
				      								break;
				      							}
				      							ms.Write(b, 0, r);
				      						}
				      					}

				      					var html = System.Text.Encoding.UTF8.GetString(bytes);
				      					Match m = CSRegex.BlipTvFileViewerRssUrlRegex().Match(html);

				      					if (m.Success)
				      					{
				      						info.RssUrl = m.Groups[1].Value;
				      						info.BrandUrl = info.RssUrl.Replace("/rss", "");
				      						info.BrandName = info.BrandUrl.Replace("http://", "").Replace(".blip.tv", "").Replace(
				      							"/", "");
				      					}

				      					m = CSRegex.BlipTvFileViewerPostIdRegex().Match(html);
				      					if (m.Success)
				      						info.PostID = m.Groups[1].Value;
				      				}
				      			}
				      		}
				      		catch
				      		{
				      		}
				      		// Any network or parse failure leaves the fields empty, which
				      		// GetRenderedViewer treats as no video.
				      		return info;
				      	}
				);
		}

		public class BlipTvVideoInfo
		{
			public string RssUrl;
			public string PostID;
			public string BrandUrl;
			public string BrandName;

			public BlipTvVideoInfo()
			{
				// Fields start empty rather than null, so IsNullOrEmpty checks and URL encoding
				// work on a partial scrape.
				RssUrl = string.Empty;
				PostID = string.Empty;
				BrandUrl = string.Empty;
				BrandName = string.Empty;
			}
		}
	}
}
