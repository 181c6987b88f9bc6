namespace CommunityServer.Components
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Web;
	using CommunityServer.Components;
	using Valbeto.Common.Caching;
	using Valbeto.Common.Components;
	
	/// <summary> Embed a Yahoo video.
	/// 
	/// This file viewer recognizes Yahoo video URLs of the following form- 
	///   http://video.yahoo.com/video/play?vid=321291
	/// 
	/// </summary>
	public class YahooVideoFileViewer : WebVideoFileViewer
	{	
		/// <summary> Gets a URL, relative to the web site, that provides an image that shows 
		/// a preview of this content, e.g. a screen shot or trailer poster.
		/// </summary>
		/// <returns></returns>
		public override string GetPreviewImageUrl()
		{
			return "~/utility/images/yahoovideo.gif";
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
			Match m = CSRegex.YahooVideoFileViewerVIDRegex().Match(url.ToString());
			
			if(m.Success)
			{
				// get video id
				string id = this.GetVideoId(m.Groups[1].Value);

				// An empty id means the lookup failed, and then nothing is embedded at all, not
				// even the plain markup.
				if(!string.IsNullOrEmpty(id))
				{ 
					// set width / height to defaults
					if(width <= 0 || height <= 0)
					{
						// Both values are replaced if either is missing or non-positive, so a
						// valid width never pairs with a default height.
						width=425;
						height=350;
					}
	
					//	<!-- BEGIN Yahoo Video Code -->
					//	<div id="yvideo_321291"> <a href="http://video.yahoo.com/video/play?vid=321291">Sonic the Hedgehog Live Action: The Burger King 
					//	& Coconut's Chicken Secret</a> </div>
					//	<script type="text/javascript" src="http://us.js2.yimg.com/us.yimg.com/i/nt/su/js/videoapi.js"> </script>
					//	<script type="text/javascript">var params = {allowFullScreen: "true"}; var videoPlayer=new YVideo();
					//	videoPlayer.Play('321291',425,350,{jsapi:true,allowFullScreen:true});</script>
					//	<!-- END Yahoo Video Code -->

					string markup = string.Format("<embed src=\"http://us.i1.yimg.com/cosmos.bcst.yahoo.com/player/media/swf/FLVVideoSolo.swf\" flashvars=\"id={3}&amp;vid={0}\" type=\"application/x-shockwave-flash\" width=\"{1}\" height=\"{2}\"></embed>", m.Groups[1].Value, width, height, id);

					CSContext context = CSContext.Current;
					System.Web.UI.Page page = null;
					if ( context.Context != null )
					{
						page = context.Context.Handler as System.Web.UI.Page;
					}
					if ( page != null )
					{
						// A fresh GUID keeps the div id unique when several videos render on the
						// same page.
						string id1 = "video_" + Guid.NewGuid().ToString();

						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.Append("<script type=\"text/javascript\" src=\"");
						sb.Append(Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(YahooVideoFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")));
						sb.Append("\"></script>");
						// The noscript copy shows the player to browsers without scripts; the
						// script below writes the same markup into this div.
						sb.AppendFormat("<div id=\"{0}\"><noscript>{1}</noscript></div>", id1, markup);
						sb.Append("<script type=\"text/javascript\">\n");
						sb.Append("cs_setInnerHtml('");
						sb.Append(id1);
						sb.Append("','");

						// The markup is encoded because it goes inside a single-quoted script
						// string literal.
						sb.Append(JavaScript.Encode(markup.ToString()));
						sb.Append("');");
						sb.Append("\n</script>");

						return sb.ToString();
					}
					else
					{
						// Without a Page handler there is no ClientScript to resolve the script
						// resource, so only the raw markup is returned.
						return markup.ToString();
					}
				}
			}

			// if we got here there was a problem
			return string.Empty;
		}

		/// <summary> Attempts to retrieve the ID of the Yahoo video associated with the specified vid </summary>
		/// <param name="vid"></param>
		/// <returns>ID of video if success, string.empty if not</returns>
		public string GetVideoId( string vid )
		{
			// The looked-up value is cached per vid for SecondFactor * 60 in both arguments, so
			// one page fetch serves repeat renderings of the same video; failures are cached too,
			// as an empty string.
			return CSCache.Get<string>("YahooVideo:" + vid, CSCache.SecondFactor * 60, CSCache.SecondFactor * 60, delegate()
				{
					string value = null;

					try
					{
						// create request
						HttpWebRequest request = TRequest.CreateRequest("http://video.yahoo.com/video/play?vid=" + vid);
						// Ten seconds, in milliseconds; this fetch runs inside page rendering on a
						// cache miss, so it bounds how long a post can stall.
						request.Timeout = 10000;

						// get video page
						using (WebResponse response = request.GetResponse())
						{
							using (Stream stream = response.GetResponseStream())
							{
								// read the stream
								byte[] byts;
								using (MemoryStream memStream = new MemoryStream())
								{
									const int BUFFER = 32768;
									byte[] buffer = new byte[BUFFER];
									int read;
									// Read until Read returns 0, since one call may return fewer
									// bytes than the response holds.
									while((read = stream.Read(buffer, 0, buffer.Length)) > 0)
									{
										memStream.Write(buffer, 0, read);
									}
									byts = memStream.ToArray();
								}

								// convert to string
								string video = System.Text.Encoding.UTF8.GetString(byts);

								// look for vidl parameter- find a MatchCollection of all matches for that parameter
								//      vidl in "<script type="text/javascript" src="http://mediabandungs.yahoo.com/synd?bw=80K&amp;id=50923&amp;vidl=49831&amp;lang=en-us&amp;intl=us&amp;thumbUrl=http%3A"
								Match match = CSRegex.YahooVideoFileViewerIDRegex().Match(video);
								if(match.Success)
								{
									// Group 1 holds the extra identifier passed to the player as
									// id, alongside the vid taken from the link.
									value = match.Groups[1].Value;
								}
							}
						}
					}
					catch {}

					// if we didn't find anything set to empty string
					if(value == null)
						value = string.Empty;

					return value;
				} );
		}
	}
}
