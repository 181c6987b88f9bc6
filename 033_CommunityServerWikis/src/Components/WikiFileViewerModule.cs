/*
 * Hooks into wiki page and revision rendering and replaces each "View" text part in the rendered
 * output with a file viewer, a plain link or a message. Init subscribes two handlers, and both
 * pass the content through TransformTextParts. That method takes a URL and an optional width and
 * height from the part's arguments and asks FileViewers for viewer markup. When no markup comes
 * back, GetRenderedViewer falls back to a link built from the file name.
 */
using System;
using System.Web;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	public class WikiFileViewerModule : ICSModule
	{
		#region ICSModule Members
		public void Init(CommunityServer.Components.CSApplication csa, XmlNode node)
		{
			// The events are static, so every Init call adds another pair of handlers.
			WikiEvents.RenderPage += new PageRenderEventHandler(WikiEvents_RenderPage);
			WikiEvents.RenderPageRevision += new PageRevisionRenderEventHandler(WikiEvents_RenderPageRevision);
		}

		#endregion

		private void WikiEvents_RenderPage(Page page, CommunityServer.Components.RenderEventArgs e)
		{
			e.RenderedContent = TransformTextParts(e.RenderedContent, e.Target, e.TextParts);
		}

		private void WikiEvents_RenderPageRevision(PageRevision revision, CommunityServer.Components.RenderEventArgs e)
		{
			e.RenderedContent = TransformTextParts(e.RenderedContent, e.Target, e.TextParts);
		}

		private string TransformTextParts(string renderedContent, PostTarget target, TextPartSet textParts)
		{
			CSContext csc = CSContext.Current;
			foreach (TextPart t in textParts)
			{
				// The part name is matched ignoring case.
				if (string.Compare(t.Name, "View", true) == 0)
				{
					int viewTypeOffset = 0;
					Uri url = null;
					int width = 0, height = 0;
					if (t.Count >= 2)
					{
						if (t[1].EndsWith("tp") && t[1].Length <= 5 && t.Count >= 3)
						{
							//backwards compatibility
							viewTypeOffset = 1;
							url = new Uri(t[1] + ":" + t[2], UriKind.RelativeOrAbsolute);
						}
						else
						{
							url = new Uri(t[1], UriKind.RelativeOrAbsolute);
						}
					}
					// With fewer than two entries there is no URL, so the marker is simply removed
					// from the output.
					if (url == null)
					{
						// nothing to render with
						renderedContent = t.Replace(renderedContent, "");
					}
					else
					{
						FileViewType viewType = FileViewType.Dynamic;
						// A viewer is rendered for web output, or for other targets when the
						// file's media type is web; otherwise a localized message takes its place.
						if (target == PostTarget.Web || FileViewers.GetMediaType(url, viewType) == PostMediaType.Web)
						{
							// Width and height are optional; a missing entry or a failed parse
							// leaves 0.
							if (t.Count >= 3 + viewTypeOffset)
								Int32.TryParse(t[2 + viewTypeOffset], out width);
							if (t.Count >= 4 + viewTypeOffset)
								Int32.TryParse(t[3 + viewTypeOffset], out height);

							renderedContent = t.Replace(renderedContent, GetRenderedViewer(url, viewType, width, height));
						}
						else
						{
							renderedContent = t.Replace(renderedContent, ResourceManager.GetString("FileViewerModule_NonWebRender"));
						}
					}
				}
			}

			return renderedContent;
		}

		private string GetRenderedViewer(Uri url, FileViewType viewType, int width, int height)
		{
			string content = FileViewers.Render(url, viewType, width, height);

			// When no viewer produces markup, the text after the last slash is URL-decoded and
			// HTML-encoded to serve as link text.
			if (string.IsNullOrEmpty(content))
			{
				//default to hyperlinks. 
				string s = url.ToString();
				int fileSlashLoc = s.LastIndexOf('/');
				// With no slash, or one only at position 0, the whole string is used.
				string filename = (fileSlashLoc > 0) ? s.Substring(fileSlashLoc + 1) : s;
				string linkText = HttpUtility.HtmlEncode(CommunityServer.Components.Globals.UrlDecodeFileComponent(filename));
				// Absolute URIs with a scheme other than http, https or ftp get the bare text
				// without an anchor; relative URIs are always linked.
				if (url.IsAbsoluteUri && !IsLinkableScheme(url))
					content = linkText;
				else
					content = "<a href=\"" + HttpUtility.HtmlAttributeEncode(s) + "\">" + linkText + "</a>";
			}
			return content;
		}

		private static bool IsLinkableScheme(Uri url)
		{
			return url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps || url.Scheme == Uri.UriSchemeFtp;
		}
	}
}
