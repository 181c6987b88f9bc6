using System;
using System.Text.RegularExpressions;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Components
{
	/// <summary> Embed videos from MSN Soapbox.
	/// 
	/// This file viewer recognizes MSN Soapbox URLs of the following form- 
	///   http://soapbox.msn.com/videos/tv/globalwarming/v/?aid=622772&ExpId=77687&BitRate=0
	/// 
	/// </summary>
	public class SoapBoxFileViewer : WebVideoFileViewer
	{
		/// <summary> Gets a URL, relative to the web site, that provides an image that shows 
		/// a preview of this content, e.g. a screen shot or trailer poster.
		/// </summary>
		/// <returns></returns>
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/soapbox.gif";
		}

		/// <summary> Adds HTML to the results that render the content using HTML fragments.  This
		/// method is similar to EmbedContent except that it provides a width and height for the content
		/// to be rendered within.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="width">Width in pixels of the desired rendering area.</param>
		/// <param name="height">Height in pixels of the desired rendering area.</param>
		/// <returns>Embedding HTML</returns>
		public override string GetRenderedViewer(Uri url, int width, int height)
		{
			// Group 1 of this match is used as the v value in flashvars; if the link does not
			// match, an empty string is returned.
			Match m = CSRegex.SoapBoxFileViewerRegex().Match(url.ToString());

			if(m.Success)
			{
				// set width / height to defaults
				if(width <= 0 || height <= 0)
				{
					// Defaults apply when either dimension is zero or negative; both are replaced
					// together.
					width = 432;
					height = 364;
				}

				//	<!-- Begin Soapbox Video Markup -->
				//	<div id="FC005"><a href="http://soapbox.msn.com/videos/tv/globalwarming/v/?aid=622772&ExpId=77687&BitRate=0">The road to 
				//	Copenhagen climate change conference</a> on <a href="http://soapbox.msn.com/">MSN Soapbox</a></div>
				//	<script src="http://images.video.msn.com/js/soapbox1_1.js">//</script>
				//	<script type="text/javascript">
				//	var sb = new soapBox();
				//	sb.width = 400;
				//	sb.flashurl = 'http://images.video.msn.com/flash/soapbox1_1.swf';
				//	sb.parstyle = 'width:400px;';
				//	sb.divname = "FC005";
				//	sb.version = 1.10;
				//	sb.addParam('c','v');
				//	sb.addParam('v','622772');
				//	sb.addParam('img','0');
				//	sb.buildSoapBox();
				//	</script>
				//  <object data="http://images.video.msn.com/flash/soapbox1_1.swf" type="application/x-shockwave-flash" width="432" height="364">
				//		<param name="movie" value="http://images.video.msn.com/flash/soapbox1_1.swf">
				//		<param name="quality" value="high">
				//		<param name="flashvars" value="c=v&v=622772">
				//		<param name="allowFullScreen" value="true">
				//	</object>
				//	<!-- End Soapbox Video Markup -->

				string markup = string.Format("<embed src=\"http://images.video.msn.com/flash/soapbox1_1.swf\" quality=\"high\" width=\"{1}\" height=\"{2}\" base=\"http://images.video.msn.com\" type=\"application/x-shockwave-flash\" allowFullScreen=\"true\" pluginspage=\"http://macromedia.com/go/getflashplayer\" flashvars=\"c=v&v={0}\"></embed>", m.Groups[1].Value, width, height);

				CSContext context = CSContext.Current;
				System.Web.UI.Page page = null;
				if ( context.Context != null )
				{
					page = context.Context.Handler as System.Web.UI.Page;
				}
				if ( page != null )
				{
					// The GUID makes the target div id unique, so several players on one page each
					// get their own container.
					string id = "video_" + Guid.NewGuid().ToString();

					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					sb.Append("<script type=\"text/javascript\" src=\"");
					sb.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(SoapBoxFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
					sb.Append("\"></script>");
					// The noscript fallback holds the same embed markup that the script inserts
					// below.
					sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", id, markup);
					sb.Append("<script type=\"text/javascript\">\n");
					sb.Append("cs_setInnerHtml(\'");
					sb.Append(id);
					sb.Append("\',\'");

					// Encoding keeps quotes and line breaks in the markup from ending the
					// single-quoted script literal early.
					sb.Append(JavaScript.Encode(markup.ToString()));
					sb.Append("');");
					sb.Append("\n</script>");

					return sb.ToString();
				}
				else
				{
					// Outside a Page request, such as when no handler is a Page, the script
					// resource cannot be resolved, so the bare embed is returned.
					return markup.ToString();
				}
			}

			// if we got here there was a problem
			return string.Empty;
		}
	}
}
