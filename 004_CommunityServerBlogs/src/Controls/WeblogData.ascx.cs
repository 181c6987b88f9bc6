/*
 * Exposes a weblog to data-display controls. GetPropertyValue answers property lookups, with a
 * special case for the most recent post author, and GetHyperLink turns the LinkTo setting into a
 * URL for that weblog. The weblog is the assigned DataSource or, failing that, the page's current
 * weblog. Link targets valid only for standalone blogs throw when the weblog belongs to a hub.
 * Links that are disabled or not permitted set AutomatedVisible to false and return null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Valbeto.Common;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogData : ObjectDataBase
	{
		private Weblog _weblog = null;
		public override object DataSource
		{
			get
			{
				// Looked up from the page once and then cached. Assigning any value that is not a
				// Weblog, including null, throws.
				if(_weblog == null)
				{
					_weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
				}
				return _weblog;
			}
			set
			{
				if(value is Weblog)
				{
					_weblog = value as Weblog;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Weblog object");
				}
			}
		}

		public WeblogLinkTo LinkTo
		{
			get
			{
				// Kept in ViewState so it survives postbacks. It defaults to Nothing, which
				// produces no link.
				return (WeblogLinkTo)(ViewState["LinkTo"] ?? WeblogLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		protected override object GetPropertyValue( string property )
		{
			// An empty property name, or a missing data source, goes straight to the base lookup.
			if( !string.IsNullOrEmpty( property ) && DataSource != null )
			{
				Weblog weblog = DataSource as Weblog;

				// Matching ignores case, so "MostRecentPostAuthor" and "mostrecentpostauthor" both
				// reach the special case.
				switch( property.ToLower() )
				{
					case "mostrecentpostauthor":
						if (weblog != null)
						{
							// If the author id is positive and the user record loads, the user's
							// display name is returned. Otherwise the author name stored on the
							// weblog is used.
							if (weblog.MostRecentPostAuthorID > 0)
							{
								User user = Users.GetUser(weblog.MostRecentPostAuthorID, false);
								if (user != null)
								{
									return user.DisplayName;
								}
							}
							return weblog.MostRecentPostAuthor;
						}
						else
						{
							// A data source that is not a Weblog is handed to the base lookup.
							goto default;
						}
					default:
						return base.GetPropertyValue( property );
				}
			}
			else
				return base.GetPropertyValue( property );
		}

		/// <summary>
		/// Overridding CommunityServer core Controls GetHyperLink
		/// to return BlogURLs
		/// </summary>
		/// <returns>HyperLink to be rendered as the root response</returns>
		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;

			// No link is built, and visibility is left unchanged, when LinkTo is Nothing or the
			// data source is not a Weblog. LinkTo values without a case also leave the link null.
			if (LinkTo != WeblogLinkTo.Nothing)
			{
				Weblog weblog = DataSource as Weblog;
				CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

				if (weblog != null)
				{
					switch (LinkTo)
					{
						// About Page
						case WeblogLinkTo.About:

							// The hub check comes first: this target and several others throw for
							// hub blogs before any feature or permission test runs.
							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'About' link is not valid for blogs within hubs");
							}

							if(weblog.EnableAbout)
							{
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().About(weblog.ApplicationKey);
							}
							else
							{
								// A disabled About page hides the control instead of rendering a
								// link.
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.Atom:
							// only if enabled
							if (weblog.EnableAtom)
							{
								// Feed links follow one pattern. If anonymous users may read the
								// weblog, the link is the plain feed URL. Otherwise, when secure
								// syndication is on, it is a URL carrying the current user's name
								// token; otherwise the control is hidden. For hub blogs the token
								// URL also requires a signed-in user.
								if (weblog.Hub != null)
								{
									if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
									{
										link = new HyperLink();
										link.NavigateUrl = BlogUrls.Instance().HubAtom(weblog.Hub.ApplicationKey);
									}
									else if (!context.User.IsAnonymous && context.SiteSettings.EnableSecureSyndication)
									{
										link = new HyperLink();
										link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().HubAtom(weblog.Hub.ApplicationKey), context.User);
									}
									else
									{
										base.AutomatedVisible = false;
									}
								}
								else if (!string.IsNullOrEmpty(weblog.ExternalFeedUrl))
								{
									link = new HyperLink();
									link.NavigateUrl = weblog.ExternalFeedUrl;
								}
								else
								{
									if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
									{
										link = new HyperLink();
										link.NavigateUrl = BlogUrls.Instance().Atom(weblog.ApplicationKey);
									}
									else if (context.SiteSettings.EnableSecureSyndication)
									{
										link = new HyperLink();
										link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().Atom(weblog.ApplicationKey), context.User);

									}
									else
									{
										base.AutomatedVisible = false;
									}
								}
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.Archive:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'Archive' link is not valid for blogs within hubs");
							}

								// For standalone blogs, Archive has no feature or permission
								// condition.
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().Archive(weblog.ApplicationKey);
							break;

						case WeblogLinkTo.ContactForm:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'ContactForm' link is not valid for blogs within hubs");
							}

							//only if enabled
							if (weblog.ShowContact)
							{
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().ContactForm(weblog.ApplicationKey);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.EmailSubscriptions:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'EmailSubscriptions' link is not valid for blogs within hubs");
							}

							// Shown to any authenticated request, and always shown when link
							// permissions are ignored.
							if (IgnoreLinkPermissions || context.Context.Request.IsAuthenticated)
							{
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().EmailSubscriptions(weblog.ApplicationKey);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.HomePage:

							// Valid for both kinds of blog; hub blogs link to the hub's blog page.
							link = new HyperLink();
							if (weblog.Hub == null)
							{
								link.NavigateUrl = BlogUrls.Instance().HomePage(weblog.ApplicationKey);
							}
							else
							{
								link.NavigateUrl = BlogUrls.Instance().HubBlog(weblog.Hub.ApplicationKey);
							}

							break;

						case WeblogLinkTo.LinkList:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'LinkList' link is not valid for blogs within hubs");
							}

							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().LinkList(weblog.ApplicationKey);
							break;

						case WeblogLinkTo.PingBackServiceUrl:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'PingBackServiceUrl' link is not valid for blogs within hubs");
							}

							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().PingBackServiceUrl(weblog.ApplicationKey);
							break;

						case WeblogLinkTo.PostControlPanel:

							// Requires an authenticated request and Update permission on the
							// weblog, unless IgnoreLinkPermissions is set. The same rule guards
							// CommentsEditor and PostEditor.
							if (IgnoreLinkPermissions || (context.Context.Request.IsAuthenticated && Permissions.ValidatePermissions(weblog, Permission.Update, context.User)))
							{
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().PostControlPanel(weblog);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.CommentsEditor:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'CommentsEditor' link is not valid for blogs within hubs");
							}

							if (IgnoreLinkPermissions || (context.Context.Request.IsAuthenticated && Permissions.ValidatePermissions(weblog, Permission.Update, context.User)))
							{
							    link = new HyperLink();
							    link.NavigateUrl = BlogUrls.Instance().AdminFeedback(weblog.SectionID);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;
						case WeblogLinkTo.PostEditor:

							if (IgnoreLinkPermissions || (context.Context.Request.IsAuthenticated && Permissions.ValidatePermissions(weblog, Permission.Update, context.User)))
							{
								link = new HyperLink();
								// Hub blogs get the hub's create-post page, and standalone blogs
								// get the post editor for the section.
								if (weblog.Hub == null)
								{
									link.NavigateUrl = BlogUrls.Instance().PostEditor(weblog.SectionID);
								}
								else
								{
									link.NavigateUrl = BlogUrls.Instance().HubCreatePost(weblog.Hub.ApplicationKey);
								}
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.Rss:

							// only if enabled
							if (weblog.EnableRss)
							{
								if (weblog.Hub != null)
								{
									if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
									{
										link = new HyperLink();
										link.NavigateUrl = BlogUrls.Instance().HubRss(weblog.Hub.ApplicationKey);

										// For hub blogs, the RSS link also registers an RSS
										// auto-discovery entry in the page head, titled "<hub
										// name> - <Button_Weblog text>".
										string rssTitle = string.Format("{0} - {1}", weblog.Hub.Name, ResourceManager.GetString("Button_Weblog"));
										Head.AddRssAutoDiscovery(rssTitle, link.NavigateUrl, Context);
									}
									else if (!context.User.IsAnonymous && context.SiteSettings.EnableSecureSyndication)
									{
										link = new HyperLink();
										link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().HubRss(weblog.Hub.ApplicationKey), context.User);

										string rssTitle = string.Format("{0} - {1}", weblog.Hub.Name, ResourceManager.GetString("Button_Weblog"));
										Head.AddRssAutoDiscovery(rssTitle, link.NavigateUrl, Context);
									}
									else
									{
										base.AutomatedVisible = false;
									}
								}
								else if (!string.IsNullOrEmpty(weblog.ExternalFeedUrl))
								{
									link = new HyperLink();
									link.NavigateUrl = weblog.ExternalFeedUrl;
								}
							    else
							    {
							        if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
							        {
							            link = new HyperLink();
							            link.NavigateUrl = BlogUrls.Instance().Rss(weblog.ApplicationKey);
							        }
							        else if (context.SiteSettings.EnableSecureSyndication)
							        {
							            link = new HyperLink();
							            link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().Rss(weblog.ApplicationKey), context.User);

							        }
							        else
							        {
							            base.AutomatedVisible = false;
							        }
							    }
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.RssComments:

							// only if enabled
							if (weblog.EnableCommentsOverride && weblog.EnableRssCommentFeedsOverride)
							{
								if (weblog.Hub != null)
								{
									if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
									{
										link = new HyperLink();
										link.NavigateUrl = BlogUrls.Instance().HubRssComments(weblog.Hub.ApplicationKey);
									}
									else if (!context.User.IsAnonymous && context.SiteSettings.EnableSecureSyndication)
									{
										link = new HyperLink();
										link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().HubRssComments(weblog.Hub.ApplicationKey), context.User);
									}
									else
									{
										base.AutomatedVisible = false;
									}
								}
								else
								{
									link = new HyperLink();
									link.NavigateUrl = BlogUrls.Instance().RssComments(weblog.ApplicationKey);
								}
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.TagsHome:
							link = new HyperLink();
							// Hub blogs link to the hub's tag page instead of the blog's.
							if (weblog.Hub == null)
							{
								link.NavigateUrl = BlogUrls.Instance().TagsHome(weblog.ApplicationKey);
							}
							else
							{
								link.NavigateUrl = HubUrls.Instance().TagsHome(weblog.Hub.ApplicationKey);
							}
							break;

						case WeblogLinkTo.MostRecentPost:

							//only if there is at least one post and its visible
							if (weblog.MostRecentPostID > 0)
							{
								link = new HyperLink();
								if (weblog.Hub == null)
								{
									link.NavigateUrl = BlogUrls.Instance().ShortLink(weblog.MostRecentPostID);
								}
								else
								{
									link.NavigateUrl = BlogUrls.Instance().HubPost(weblog.Hub.ApplicationKey, weblog.MostRecentPostID);
								}
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.MostRecentArticle:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'MostRecentArticle' link is not valid for blogs within hubs");
							}

							//only if there is at least one article and its visible
							if (weblog.MostRecentArticleID > 0)
							{
								link = new HyperLink();
								link.NavigateUrl = BlogUrls.Instance().ShortLink(weblog.MostRecentArticleID);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.MostRecentPostAuthor:

							//only if there is a most recent author
							if (weblog.MostRecentPostAuthorID > 0)
							{
								link = new HyperLink();
								link.NavigateUrl = SiteUrls.Instance().UserProfile(weblog.MostRecentPostAuthorID);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;

						case WeblogLinkTo.MostRecentArticleAuthor:

							if (weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'MostRecentArticleAuthor' link is not valid for blogs within hubs");
							}

							//only if there is a most recent author
							if (weblog.MostRecentArticleAuthorID > 0)
							{
								link = new HyperLink();
								link.NavigateUrl = SiteUrls.Instance().UserProfile(weblog.MostRecentArticleAuthorID);
							}
							else
							{
								base.AutomatedVisible = false;
							}
							break;
					}
				}
			}

			// Null when no case produced a link.
			return link;
		}
	}
}
