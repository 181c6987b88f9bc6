/*
 * Appends a block of share links to top-level weblog posts rendered for the web or for feeds. Init
 * reads the configuration node once and compiles any link child elements into a format template in
 * _customShareItHtml. The PreRenderPost handler later fills that template, or the built-in default
 * when none was compiled, with values from the post. Errors in either stage are logged and
 * swallowed, leaving the post unchanged or the default template in place.
 */
using System;
using System.Web;
using System.Xml;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Text;

namespace QuariFen.CommunityServerStuff.Modules {
	public class SharingModule : ICSModule {
		/// <summary>
		/// Diggs It
		/// </summary>
		private static readonly string _defaultShareItHtml = "{0}\n" +
								"<div class = \"shareblock\"><strong>{1}</strong> " +
								"<a title=\"Email {3}\" href = \"mailto:?body=Thought you might like this: {3}&subject={2}\">Email it!</a> | " +
								"<a href = \"http://del.icio.us/post?url={4}&title={2}\" title=\"Submit {3} to del.icio.us\" >bookmark it!</a> | " +
								"<a href = \"http://www.digg.com/submit?url={4}&phase=2\" title=\"Submit {3} to digg.com\">digg it!</a> | " +
								"<a href = \"http://reddit.com/submit?url={4}&title={2}\" title=\"Submit {3} to reddit.com\">reddit!</a></div>";


		private string _customShareItHtml = null;
		private bool _appendToFeed = true;
		private bool _appendToWeb = true;
		private DateTime _dateFilter = DateTime.MinValue;
		private string _headerText = "Share this post: ";
		private string _separator = " | ";

		public SharingModule() {}

		public void Init(CSApplication csa, XmlNode node) {
			try {
				// Inserts html into the post after it has been fully rendered but before applying censorship
				csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);

				XmlAttribute appendToFeed = node.Attributes["appendToFeed"];
				// Only the value false, in any letter case, turns a target off; a missing or
				// different value keeps it on.
				if (appendToFeed != null && appendToFeed.Value.ToLower() == "false") {
					_appendToFeed = false;
				}

				XmlAttribute appendToWeb = node.Attributes["appendToWeb"];
				if (appendToWeb != null && appendToWeb.Value.ToLower() == "false") {
					_appendToWeb = false;
				}

				XmlAttribute attribute = node.Attributes["date"];
				if (attribute != null) {
					// DateTime.Parse throws on an unreadable date. That lands in the catch below
					// and skips every later setting, links included.
					_dateFilter = DateTime.Parse(attribute.Value);
				}

				XmlAttribute headerText = node.Attributes["headerText"];
				if (headerText != null) {
					_headerText = headerText.Value;
				}

				XmlAttribute separator = node.Attributes["separator"];
				if (separator != null) {
					_separator = separator.Value;
				}

				// sample http://www.connotea.org/addpopup?continue=confirm&uri=%5BpostUrl%5D&title=%5BpostTitleEncoded%5D&location=

				HttpContext context = HttpContext.Current;
				StringBuilder html = new StringBuilder("{0}\n" +
														"<div class = \"shareblock\"><strong>{1}</strong>");
				// Records whether any anchor has been written. The separator goes only before
				// later links, and the template is kept only if at least one anchor was produced.
				bool added = false;
				foreach (XmlNode shareNode in node.ChildNodes) {
					if (shareNode.NodeType != XmlNodeType.Comment && shareNode.Name == "link") {
						if (added) {
							html.Append(_separator);
						}

						string linkBody = null, linkUrl = null, linkTooltip = null;

						XmlAttribute type = shareNode.Attributes["type"];
						// A link element with no type attribute makes type.Value throw here.
						// Configuration then ends through the catch, and the default template
						// stays in force.
						context.Trace.Warn("Type Attribute: " + type.Value);
						if (type.Value.ToLower() == "text") {
							context.Trace.Warn("Inside text Loop");
							type = shareNode.Attributes["text"];
							if (type != null) {
								linkBody = type.Value.Replace("[postTitle]", "{2}").Replace("[postTitleEncoded]", "{3}");
							}else
								continue;
						}
						if (type.Value == "image") {
							context.Trace.Warn("Inside image Loop");
							type = shareNode.Attributes["imageUrl"];
							if (type != null) {
								linkBody = string.Format("<img src=\"{0}\" border=\"0\">", type.Value);
							}else
								continue;
						}

						context.Trace.Warn("LinkBody Value: " + linkBody);
						type = shareNode.Attributes["linkUrl"];
						// An element without linkUrl adds no anchor. Example: linkUrl
						// x?u=[postUrl][^]t=[postTitleEncoded] becomes x?u={4}&amp;t={3}, which
						// string.Format fills at render time.
						if (type != null) {
							// "[^]" lets an ampersand be written in the XML config; it becomes
							// "&amp;" in the href.
							linkUrl = type.Value.Replace("[postTitle]", "{2}").Replace("[postTitleEncoded]", "{3}").Replace("[postUrl]", "{4}").Replace("[^]", "&amp;");
							type = shareNode.Attributes["tooltip"];
							if (type == null) {
								linkTooltip = "Post {4}";
							} else {
								linkTooltip = type.Value.Replace("[postTitle]", "{2}").Replace("[postUrl]", "{4}");
							}

							html.AppendFormat("<a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a>", linkUrl,
														linkTooltip, linkBody);
							added = true;
						}
					}
				}

				if (added) {
					html.Append("</div>");
					_customShareItHtml = html.ToString();
					context.Trace.Warn("Completed String: " + _customShareItHtml);
				}
			} catch (Exception exc) {
				// Log the exception
				CSException csex = new CSException(CSExceptionType.UnknownError, "The module QuariFen.CommunityServerStuff.Modules.SharingModule failed while attempting to process the configuration." + Environment.NewLine + exc.Message, exc.InnerException != null ? exc.InnerException : exc);
				csex.Log();
			}
		}


		/// <summary>
		/// Runs for each rendered post and returns early when the post's target has been turned
		/// off; targets other than web and aggregator always go on. A NoSharing text part with a
		/// Count above one is stripped from the body, and no share block is added to that post.
		/// </summary>
		private void csa_PreRenderPost(IContent content, CSPostEventArgs e) {
			try {
				if (e.Target == PostTarget.Web) {
					if (!this._appendToWeb) {
						return;
					}
				} else if (e.Target == PostTarget.Aggregator) {
					if (!this._appendToFeed) {
						return;
					}
				}

				foreach (TextPart part in e.TextParts) {
					if (string.Compare(part.Name, "NoSharing", true) == 0
						&& part.Count > 1) {
						content.FormattedBody = part.Replace(content.FormattedBody, "");
						return;
					}
				}

				// Only show this for blogs
				if (e.ApplicationType == ApplicationType.Weblog) {
					WeblogPost post = content as WeblogPost;
					if (post != null) {
						// Web renders always qualify. Feed and other renders qualify only when the
						// post date is on or after the cutoff, which defaults to DateTime.MinValue
						// and so admits every post.
						bool account = (e.Target == PostTarget.Web || post.PostDate >= this._dateFilter);
						// PostLevel 1 limits the block to top-level posts.
						if (post.PostLevel == 1) {
							if (account) {
								string anchor = Globals.FullPath(BlogUrls.Instance().Post(post));
								string title = Globals.UrlEncode(post.Subject);
								post.FormattedBody = string.Format(this._customShareItHtml ?? _defaultShareItHtml, post.FormattedBody, this._headerText, post.Subject, title, anchor);
							}
						}
					}
				}
			} catch (Exception exc) {
				// Log the exception
				CSException csex = new CSException(CSExceptionType.UnknownError, "The module QuariFen.CommunityServerStuff.Modules.SharingModule failed while attempting to render the post." + Environment.NewLine + exc.Message, exc.InnerException != null ? exc.InnerException : exc);
				csex.Log();
			}
		}
	}
}
