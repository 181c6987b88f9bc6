/*
 * Expands View tags in posts and messages into rendered file viewers. PreProcessPost records a
 * media type on HTML posts from each tag's address. PreRenderPost and PreMessageRender replace
 * each tag in the formatted body or message body with viewer markup, with a placeholder text for
 * non-web targets, or with nothing. Both render handlers share the same address and size parsing
 * and end in GetRenderedViewer, which falls back to a plain link when no viewer produces markup.
 * Quoted web content is skipped by all three handlers.
 */
using System;
using System.Web;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Module to perform any file viewee transformations on the post body/content.
	/// </summary>
	public class FileViewerModule : ICSModule
	{
		#region ICSModule Members

		public void Init(CSApplication csa, System.Xml.XmlNode node)
		{
			csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
			csa.PreMessageRender += new CSMessageHandler(csa_PreMessageRender);
			csa.PreProcessPost += new CSPostEventHandler(csa_PreProcessPost);
		}

		private void csa_PreProcessPost(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;
			if(post != null && post.PostType == PostContentType.HTML)
			{
				foreach(TextPart part in e.TextParts)
				{
					if(string.Compare(part.Name, "View", true) == 0
					   && part.Count >= 2
					   && e.Target != PostTarget.WebQuote)
					{
						Uri u;
						// A first argument of at most five characters that ends in tp, such as
						// http or ftp, is rejoined with the next argument by a colon to rebuild
						// the full address.
						if(part[1].EndsWith("tp") && part[1].Length <= 5 && part.Count >= 3)
							u = new Uri(part[1] + ":" + part[2], UriKind.RelativeOrAbsolute);
						else
							u = new Uri(part[1], UriKind.RelativeOrAbsolute);

						post.SetPostMedia(FileViewers.GetMediaType(u, FileViewType.View), true);
					}
				}
			}
		}

		private void csa_PreMessageRender(MessageBase message, CSMessageEventArgs e)
		{
			if(e.Target == PostTarget.WebQuote)
				return;

			foreach(TextPart part in e.TextParts)
			{
				if(string.Compare(part.Name, "View", true) == 0)
				{
					int urlOffset = 0;
					Uri u = null;
					int width = 0;
					int height = 0;

					if (part.Count >= 2)
					{
						if (part[1].EndsWith("tp") && part[1].Length <= 5 && part.Count >= 3)
						{
							// urlOffset shifts the size indexes when the address spans two
							// arguments, so width is read from index 3 and height from index 4
							// instead of 2 and 3.
							urlOffset = 1;
							u = new Uri(part[1] + ":" + part[2], UriKind.RelativeOrAbsolute);
						}
						else
							u = new Uri(part[1], UriKind.RelativeOrAbsolute);
					}

					// A tag with no address is removed from the body.
					if(u == null)
					{
						message.Body = part.Replace(message.Body, "");
						continue;
					}

					// Outside the web target only images are rendered, and other media become a
					// localized placeholder text.
					if(e.Target != PostTarget.Web
					   && FileViewers.GetMediaType(u, FileViewType.View) != PostMediaType.Image)
					{
						message.Body = part.Replace(message.Body, ResourceManager.GetString("FileViewerModule_NonWebRender"));
						continue;
					}

					if(part.Count >= 3 + urlOffset)
						int.TryParse(part[2 + urlOffset], out width);

					if(part.Count >= 4 + urlOffset)
						int.TryParse(part[3 + urlOffset], out height);

					message.Body = part.Replace(message.Body, GetRenderedViewer(u, FileViewType.View, width, height));
				}
			}
		}

		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			if (e.Target == PostTarget.WebQuote)
				return;

			CSContext cs = CSContext.Current;
			Post post = content as Post;
			// Non-HTML posts are left untouched, while content that is not a Post is still
			// processed.
			if(post != null && post.PostType != PostContentType.HTML)
				return;
				
			
			foreach(TextPart part in e.TextParts)
			{
				if(string.Compare(part.Name, "View", true) == 0)
				{
					int urlOffset = 0;
					Uri u = null;
					int width = 0;
					int height = 0;

					// A bare View tag, or one whose first argument is a number, uses the post's
					// attachment. urlOffset is set to -1 so that arguments 1 and 2 are width and
					// height. Example: View, 320, 240 gives width 320 and height 240. Without an
					// attachment the address stays null and the tag is removed.
					if(part.Count == 1 || int.TryParse(part[1], out width))
					{
						if(post != null && post.Attachment != null)
						{
							u = new Uri(post.Attachment.Url, UriKind.RelativeOrAbsolute);
							urlOffset = -1;
						}
					}
					else if(part.Count >= 2)
					{
						if(part[1].EndsWith("tp") && part[1].Length <= 5 && part.Count >= 3)
						{
							urlOffset = 1;
							u = new Uri(part[1] + ":" + part[2], UriKind.RelativeOrAbsolute);
						}
						else
							u = new Uri(part[1], UriKind.RelativeOrAbsolute);
					}

					if(u == null)
					{
						content.FormattedBody = part.Replace(content.FormattedBody, "");
						continue;
					}

					if(e.Target != PostTarget.Web
					   && FileViewers.GetMediaType(u, FileViewType.View) != PostMediaType.Image)
					{
						content.FormattedBody = part.Replace(content.FormattedBody, ResourceManager.GetString("FileViewerModule_NonWebRender"));
						continue;
					}

					if(part.Count >= 3 + urlOffset)
						int.TryParse(part[2 + urlOffset], out width);

					if(part.Count >= 4 + urlOffset)
						int.TryParse(part[3 + urlOffset], out height);

					content.FormattedBody = part.Replace(content.FormattedBody, GetRenderedViewer(u, FileViewType.View, width, height));
				}
			}
		}

		private string GetRenderedViewer(Uri url, FileViewType viewType, int width, int height)
		{
			// When FileViewers returns no markup, the last path segment is URL-decoded and
			// HTML-encoded as display text. If the address has no slash, or only one at index 0,
			// the whole address is used.
			string s = FileViewers.Render(url, viewType, width, height);
			if(string.IsNullOrEmpty(s))
			{
				string name = url.ToString();
				int index = name.LastIndexOf('/');
				string fileName = index > 0 ? name.Substring(index + 1) : name;

				string text = HttpUtility.HtmlEncode(Globals.UrlDecodeFileComponent(fileName));

				// Absolute addresses with a scheme other than http, https or ftp show as plain
				// text rather than a link.
				if(url.IsAbsoluteUri
				   && url.Scheme != Uri.UriSchemeHttp
				   && url.Scheme != Uri.UriSchemeHttps
				   && url.Scheme != Uri.UriSchemeFtp)
					s = text;
				else
					s = "<a href=\"" + HttpUtility.HtmlAttributeEncode(name) + "\">" + text + "</a>";
			}				

			return s;
		}

		#endregion
	}
}
