/*
 * Builds the HTML that shows an audio file, either as a preview image or as a click-to-play link
 * that inserts an embedded player. Both Render overloads pass a URL to RenderView, and the
 * GetMediaType overloads report the media kind that matches each view type. RenderView picks the
 * player markup by user agent, encodes it into the link's onclick, and appends script blocks for
 * WMA and MP3 files when the site settings allow.
 */
using System;

using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public class AudioFileViewer : IFileViewer
	{
		/// <summary>
		/// Preview returns a resized image found from the file name. Any other view type renders a
		/// player for the file's generic download URL.
		/// </summary>
		public string Render(ICentralizedFile file, FileViewType viewType, int width, int height)
		{
			if (viewType == FileViewType.Preview)
			{
				return Globals.ResizeImageHtml(Globals.GetPreviewImageUrl(file.FileName, FileThumbnailSize.Normal), height, width, true);
			}

			return RenderView(CentralizedFileStorageProvider.GetGenericDownloadUrl(file), width, height);
		}

		/// <summary>
		/// Works like the file overload, but the preview image is found from the full URL string
		/// and the player points straight at that URL.
		/// </summary>
		public string Render(Uri url, FileViewType viewType, int width, int height)
		{
			if (viewType == FileViewType.Preview)
			{
				return Globals.ResizeImageHtml(Globals.GetPreviewImageUrl(url.ToString(), FileThumbnailSize.Normal), height, width, true);
			}

			return RenderView(url.ToString(), width, height);
		}

		/// <summary>
		/// Preview yields Image because Render shows a picture in that mode. Every other view type
		/// yields Audio.
		/// </summary>
		public PostMediaType GetMediaType(ICentralizedFile file, FileViewType viewType)
		{
			if(viewType == FileViewType.Preview)
				return PostMediaType.Image;

			return PostMediaType.Audio;
		}

		public PostMediaType GetMediaType(Uri url, FileViewType viewType)
		{
			if(viewType == FileViewType.Preview)
				return PostMediaType.Image;

			return PostMediaType.Audio;
		}

		/// <summary>
		/// Returns a container div holding the link, followed by any script blocks. The player
		/// markup enters the div only when the link is clicked.
		/// </summary>
		public string RenderView(string url, int width, int height)
		{
			url = Globals.FullPath(url);

			CSContext csContext = CommunityServer.Components.CSContext.Current;
		 
			// Without a Page handler there is no ClientScript to build web resource URLs, so the
			// plain-link branch below is used.
			System.Web.UI.Page page = null;
			if(csContext.Context != null)
				page = csContext.Context.Handler as System.Web.UI.Page;

			// Widths of 22 or less become 300. The link's 10px padding and 1px border on each side
			// add 22, so the link gets width - 22. For width 400 that is 378, and the drawn box is
			// 378 + 20 + 2 = 400.
			width = width <= 22 ? 300 : width;
			height = 50;

			string prefix = "audio_";
			// A new GUID on each call keeps div ids apart when several players share a page. With
			// its hyphens removed, the id also serves as a JavaScript variable name.
			string id = prefix + Guid.NewGuid().ToString();

			var html = new StringBuilder();
			var extri = new StringBuilder();
			if(page == null)
			{
				html.AppendFormat("<div id=\"{0}\">", id);
				html.AppendFormat("<a style=\"display: block; width: {0}px; text-align: center; text-decoration: none; border: solid 1px #333; color: #fff; background-color: #666; padding: 10px; font-size: 11px; font-weight: bold;\" href=\"{1}\">",
					width - 22, Globals.HtmlEncode(url));
				html.Append(ResourceManager.GetString("AudioFileViewer_ClickToPlay"));
				html.Append("</a>");
				html.Append("</div>");
				return html.ToString();
			}
			else
        {
        	// This script is written ahead of the link that calls cs_setInnerHtml.
        	html.Append("<script type=\"text/javascript\" src=\"" + Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.insertmarkup.js")) + "\"></script>");

				html.AppendFormat("<div id=\"{0}\">", id);
				var player = new StringBuilder();

				bool isMac;
				// A request with no user agent makes Contains throw, and the catch turns that into
				// false, so such requests get the non-Mac player.
				try
				{
					isMac = csContext.Context != null && csContext.Context.Request.UserAgent.Contains("Macintosh");
				}
				catch
				{
					isMac = false;
				}

				// The outer object targets IE through its classid. The conditional comments hide
				// the inner object and embed from IE but show them to other browsers, so each
				// browser builds a single player.
				if (isMac) //Mac browsers handle QT fine
				{
					// quicktime that works in everything (even quicktime's plugin.cab doesn't install this seamless PlaceObject.mov)
					player.Append("<object ");
					AddProperty(player, "classid", "clsid:02BF25D5-8C17-4B23-BC80-D3488ABDDC6B");
					AddProperty(player, "codebase", "http://www.apple.com/qtactivex/qtplugin.cab");
					AddProperty(player, "type", CommunityServer.Configuration.MimeTypeConfiguration.GetMimeType(url));
					AddProperty(player, "data", url);
					AddProperty(player, "width", width.ToString());
					AddProperty(player, "height", height.ToString());
					player.Append(" >\n");
					AddParameter(player, "src", url);
					AddParameter(player, "autoplay", "true");
					AddParameter(player, "autostart", "1");
					AddParameter(player, "controller", "true");
					AddParameter(player, "pluginspage", "http://www.apple.com/quicktime/download/");
					player.Append("\n<!--[if !IE]> <-->\n");
						// other browsers
						player.Append("<object ");
						AddProperty(player, "type", CommunityServer.Configuration.MimeTypeConfiguration.GetMimeType(url));
						AddProperty(player, "data", url);
						AddProperty(player, "width", width.ToString());
						AddProperty(player, "height", height.ToString());
						player.Append(" >\n");
						AddParameter(player, "src", url);
						AddParameter(player, "pluginurl", "http://www.apple.com/quicktime/download/");
						AddParameter(player, "controller", "true");
						AddParameter(player, "autoplay", "true");
						AddParameter(player, "autostart", "1");
						player.Append("<embed ");
						AddProperty(player, "src", url);
						AddProperty(player, "type", CommunityServer.Configuration.MimeTypeConfiguration.GetMimeType(url));
						AddProperty(player, "width", width.ToString());
						AddProperty(player, "height", height.ToString());
						AddProperty(player, "autostart", "true");
						AddProperty(player, "controller", "true");
						player.Append(" ></embed>\n");
						player.Append("</object>\n");
					player.Append("<!--> <![endif]-->\n");
					player.Append("</object>");
				}
				else
				{
					// windows audio player
					player.Append("<object ");
					AddProperty(player, "width", width.ToString());
					AddProperty(player, "height", height.ToString());
					AddProperty(player, "type", "application/x-mplayer2");
					player.Append(" >");
					AddParameter(player, "autostart", "true");
					AddParameter(player, "filename", url);
					AddParameter(player, "src", url);
					AddParameter(player, "autoplay", "true");
					AddParameter(player, "playcount", "1");
					AddParameter(player, "controller", "true");
					AddParameter(player, "hidden", "false");
					AddParameter(player, "loop", "false");
					AddParameter(player, "width", width.ToString());
					AddParameter(player, "height", height.ToString());

					// The embed repeats the object's settings as attributes, so a browser that
					// falls back to it gets the same size, autostart and looping.
					player.Append("<embed ");
					AddProperty(player, "src", url);
					AddProperty(player, "width", width.ToString());
					AddProperty(player, "height", height.ToString());
					AddProperty(player, "loop", "false");
					AddProperty(player, "hidden", "false");
					AddProperty(player, "autostart", "true");
					AddProperty(player, "controller", "true");
					AddProperty(player, "playcount", "1");
					AddProperty(player, "type", "application/x-mplayer2");
					player.Append(" />");

					player.Append("</object>");
				}

				// ToUpper makes the match ignore case, so mp3 and Mp3 both reach the MP3 case.
				// Other extensions get no extra script.
				switch (Globals.GetExtension(url).ToUpper())
				{
					case "WMA":
						if (csContext.SiteSettings.EnableSilverlightForWma)
						{
							extri.Append("<script type=\"text/javascript\" src=\"" + Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.silverlight.js")) + "\"></script>");
							extri.Append("<script type=\"text/javascript\" src=\"" + Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.wmvplayer.js")) + "\"></script>");

							// The player is bound to the div by its id and stored in a variable
							// named after it, so several players on one page keep separate
							// variables.
							extri.Append("<script type=\"text/javascript\">\nvar " + id.Replace("-", "") + " = new jeroenwijering.Player(document.getElementById('" + id + "'),'" +
								Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.wmvplayer.xaml")) +
								"',{height:'20',width:'" + width.ToString() +
								"',file:'" + JavaScript.Encode(url) + "'});\n" +
								"</script>");
						}

						break;
					case "MP3":
						if(csContext.SiteSettings.EnableFlashForMp3)
						{
							var player2 = id.Replace("-", "");
							extri.Append("<script type=\"text/javascript\" src=\"" + Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.swfobject.js")) + "\"></script>");
							extri.Append("<script type=\"text/javascript\">\n");
							// The player is built only when the version check reports major
							// version 8 or later. Otherwise nothing is written and the div keeps
							// its link.
							extri.Append("if (deconcept.SWFObjectUtil.getPlayerVersion().major >= 8)\n{\n");
							// The player object gets id + "-e", which keeps it distinct from the
							// container div it is written into.
							extri.Append("var " + player2 + " = new SWFObject('" + Globals.FullPath(page.ClientScript.GetWebResourceUrl(typeof(AudioFileViewer), "CommunityServer.Components.UI.Resources.mediaplayer.swf")) + "','" + id + "-e','" +
								width.ToString() + "','20','8');\n");
							extri.Append(player2 + ".addVariable('width','" + width.ToString() + "');\n");
							extri.Append(player2 + ".addVariable('height','20');\n");							
							extri.Append(player2 + ".addVariable('file','" + JavaScript.Encode(url) + "');\n");
							extri.Append(player2 + ".write('" + id + "');\n");
							extri.Append("}\n</script>");
						}
						
						break;
				}

				if(page != null)
				{
					// The markup sits in a JS string inside an HTML attribute, so it is
					// JavaScript-encoded first and HTML-encoded second. The browser undoes the
					// HTML layer when it reads the attribute and the JS layer when it runs the
					// code. Returning false stops the href from navigating, and the href still
					// leads to the file if script does not run.
					html.AppendFormat("<a style=\"display: block; text-align: center; width: {0}px; text-decoration: none; color: #fff; border: solid 1px #333; background-color: #666; background-image: url('{1}'); background-position: 2px center; background-repeat: no-repeat; padding: 10px; font-size: 11px; font-weight: bold;\" href=\"{2}\" onclick=\"cs_setInnerHtml('{3}','{4}');return false;\">",
						width - 22, Globals.HtmlEncode(page.Response.ApplyAppPathModifier("~/utility/images/audio-preview.gif")), Globals.HtmlEncode(url), id, Globals.HtmlEncode(JavaScript.Encode(player.ToString())));
				}
				else
				{
					html.AppendFormat("<a style=\"display: block; text-align: center; width: {0}px; text-decoration: none; color: #fff; border: solid 1px #333; background-color: #666; padding: 10px; font-size: 11px; font-weight: bold;\" href=\"{1}\" onclick=\"cs_setInnerHtml('{2}','{3}');return false;\">",
						width - 22, Globals.HtmlEncode(url), id, Globals.HtmlEncode(JavaScript.Encode(player.ToString())));
				}
				html.Append(ResourceManager.GetString("AudioFileViewer_ClickToPlay"));
				html.Append("</a>");
			}
			html.Append("</div>");

			// The extri scripts come after the closing div, so the element they look up by id
			// already exists when they run.
			return html.ToString() + extri.ToString();
		}

		/// <summary>
		/// Writes name="value" followed by a space, so consecutive calls produce separate
		/// attributes. Only the value is HTML-encoded, and the name is written as given.
		/// </summary>
		private void AddProperty(StringBuilder sb, string name, string value)
		{
			sb.Append(name);
			sb.Append("=\"");
			sb.Append(Globals.HtmlEncode(value));
			sb.Append("\" ");
		}

		/// <summary>
		/// Writes one param element with an HTML-encoded value, followed by a newline.
		/// </summary>
		private void AddParameter(StringBuilder sb, string name, string value)
		{
			sb.Append("<param name=\"");
			sb.Append(name);
			sb.Append("\" value=\"");
			sb.Append(Globals.HtmlEncode(value));
			sb.Append("\" />\n");
		}
	}
}
