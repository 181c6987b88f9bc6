/*
 * Builds the page head for blog pages. For a current blog it checks view permission and adds meta
 * tags, optional raw header content, and referral queueing. For a current post it also adds
 * trackback, pingback and category keywords. It then adds the FeedBurner script, feed
 * autodiscovery links for RSS, Atom and comments, and RSD and wlwmanifest links. When there is no
 * blog but the weblog application is current, it adds one aggregate RSS link for the current group
 * or for all groups. It also adds search filters for the current blog and group. Before any blog
 * header is written, CheckUpgradeThemeData may move legacy theme attributes into theme
 * configuration and redirect.
 */
using System;
using System.Text;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;

using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogPageContext : CSPageContext
	{	
		public WeblogPageContext( System.Web.UI.Page page)
			: base(page)
		{
		}

		protected override void AddHeaders()
		{
			BlogUrls urls = BlogUrls.Instance();

			Weblog blog = GetCurrent<Weblog>();
			if (blog != null)
			{
				// Runs first because a migration ends in Response.Redirect, which by default ends
				// the request before the remaining headers are built.
				CheckUpgradeThemeData();

				string weblogThemeName = ((Blogs.Components.BlogsContext)CurrentCSContext.ApplicationContexts[ApplicationType.Weblog]).WeblogTheme;

				// CHECK FOR PRIVATE
				Permissions.ValidatePermissions(blog, CommunityServer.Components.Permission.WeblogView, Users.GetAnonymousUser(true));
				
				// META TAGS
				if (!Globals.IsNullorEmpty(blog.MetaTagDescription))
				{
					Head.AddMetaDescription(blog.MetaTagDescription, CurrentCSContext.Context);
				}
				if (!Globals.IsNullorEmpty(blog.MetaTagKeywords))
				{
					Head.AddMetaKeywords(blog.MetaTagKeywords, CurrentCSContext.Context);
				}

				// Raw head content from the blog is emitted only when the weblog configuration
				// enables raw head editing.
				if (WeblogConfiguration.Instance().EnableRawHeadEditing)
				{
					Head.AddRawContent(blog.RawAdditionalHeader, CurrentCSContext.Context);
				}
				
				WeblogPost post = GetCurrent<WeblogPost>();
				if (post != null)
				{
					// The referral records the site, section and post being viewed and is queued
					// through the blog's referral filter.
					Referral referral = new Referral();
					referral.SettingsID = CurrentCSContext.SettingsID;
					referral.SectionID = post.SectionID;
					referral.PostID = post.PostID;

					Referrals.AddToQueue(CurrentCSContext.Context, blog.ReferralFilter, referral);
					
					// REGISTER TRACKBACK
					WeblogControlUtility.Instance().AddTrackback(CurrentPage, post.Subject, urls.Post(post, post.Weblog), urls.TrackbackPingUrl(post.Weblog.ApplicationKey, post.PostID));

					// Add Pingback
					string host = Globals.HostPath(CurrentCSContext.Context.Request.Url);
					// The same pingback service URL, made absolute by prefixing the request's host
					// path, goes out both as an HTTP header and as a link tag.
					CurrentCSContext.Context.Response.AddHeader(
						"X-Pingback",
						host + urls.PingBackServiceUrl(blog.ApplicationKey)
						);
					
					Head.AddLinkTag("pingback", host + urls.PingBackServiceUrl(blog.ApplicationKey), CurrentCSContext.Context);

					// Post categories stand in for keywords only when the blog has no keywords of
					// its own; categories "A" and "B" give "A, B".
					if (post.HasCategories && Globals.IsNullorEmpty(blog.MetaTagKeywords))
					{
						Head.AddMetaKeywords(string.Join(", ", post.Categories), CurrentCSContext.Context);
					}
				}
				
				if(blog.IsFeedBurnerStatsEnabled)
				{
					// When a post is shown, the FeedBurner script URL also carries the post's full
					// URL.
					if(post!=null)
						WeblogControlUtility.Instance().RegisterStartupScript(CurrentPage, this.GetType(), "FeedBurner", string.Format(feedBurnerStatsWithPost, blog.FeedBurnerUserName, Globals.FullPath(post.ViewPostURL)), false);
					else
						WeblogControlUtility.Instance().RegisterStartupScript(CurrentPage, this.GetType(), "FeedBurner", string.Format(feedBurnerStats, blog.FeedBurnerUserName), false);
				}
			}
			
			
			// Pages of the weblog application that have no current blog get a single feed: the
			// current group's, or the site-wide group feed.
			if (blog == null && CurrentApplicationType == ApplicationType.Weblog)
			{
				string url = null;
				string title = string.Empty;
				Group group = GetCurrent<Group>();
				if (group != null)
				{
					url = urls.GroupRss(group.GroupID, BlogMirrorDisplayType.AllBlogs);
					title = string.Format(ResourceManager.GetString("LatestPostsTo"), group.Name);
				}
				else
				{
					url = urls.GroupRss();
					title = ResourceManager.GetString("LatestPosts");
				}
				// Signed-in users on sites with secure syndication get a feed URL carrying their
				// user-name token.
				if (!CurrentCSContext.User.IsAnonymous && CurrentCSContext.SiteSettings.EnableSecureSyndication)
				{
					url = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(url, CurrentCSContext.User));
				}
				else
				{
					url = Globals.FullPath(url); 
				}

				if (url != null)
				{
					Head.AddRssAutoDiscovery(title, url, CurrentCSContext.Context);				
				}
			}
			else if (blog != null)
			{
				// Holds the result of checking WeblogView for the anonymous user. When it is true
				// and the blog has no hub, feeds below are linked plainly. Otherwise a link is
				// added only under secure syndication, with the user-name token; with neither, no
				// link is added.
				bool isRssScrubbed = Permissions.ValidatePermissions(blog, CommunityServer.Components.Permission.WeblogView, Users.GetAnonymousUser(true));
				string weblogName = blog.Name;
				// Blogs with a hub have the weblog application's name appended to the title used
				// for every feed link.
				if (blog.Hub != null)
					weblogName += " - " + ApplicationSet.Applications[ApplicationType.Weblog].Name;

				if (blog.EnableRss)
				{
					// An external feed URL replaces the blog's own feed and is added as given,
					// without FullPath or a token.
					if (!Globals.IsNullorEmpty(blog.ExternalFeedUrl))
					{
						Head.AddRssAutoDiscovery(weblogName, blog.ExternalFeedUrl, CurrentCSContext.Context);
					}
					else
					{
						string rssUrl;
						// Without a hub, the feed is keyed by the "App" query string value; with
						// one, by the hub's application key.
						if (blog.Hub == null)
							rssUrl = urls.Rss(CurrentCSContext.QueryString["App"]);
						else
							rssUrl = urls.HubRss(blog.Hub.ApplicationKey);
						
						if (isRssScrubbed && blog.Hub == null)
							Head.AddRssAutoDiscovery(weblogName, Globals.FullPath(rssUrl), CurrentCSContext.Context);
						else if (CurrentCSContext.SiteSettings.EnableSecureSyndication)
							Head.AddRssAutoDiscovery(weblogName, Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(rssUrl, CurrentCSContext.User)), CurrentCSContext.Context);
					}
				}
				
				if (blog.EnableAtom)
				{
					if (!Globals.IsNullorEmpty(blog.ExternalFeedUrl))
					{
						Head.AddRssAutoDiscovery(weblogName, blog.ExternalFeedUrl, CurrentCSContext.Context);
					}
					else
					{
						string atomUrl;
						if (blog.Hub == null)
							atomUrl = urls.Atom(CurrentCSContext.QueryString["App"]);
						else
							atomUrl = urls.HubAtom(blog.Hub.ApplicationKey);
						
						if (isRssScrubbed && blog.Hub == null)
							Head.AddAtomDiscovery(weblogName, Globals.FullPath(atomUrl), CurrentCSContext.Context);
						else if (CurrentCSContext.SiteSettings.EnableSecureSyndication)
							Head.AddAtomDiscovery(weblogName, Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(atomUrl, CurrentCSContext.User)), CurrentCSContext.Context);
					}
				}

				// Comment feeds need both the comments and the RSS-comment-feed overrides enabled.
				if (blog.EnableCommentsOverride && blog.EnableRssCommentFeedsOverride)
				{
					string rssCommentUrl;
					if (blog.Hub == null)
						rssCommentUrl = urls.RssComments(CurrentCSContext.QueryString["App"]);
					else
						rssCommentUrl = urls.HubRssComments(blog.Hub.ApplicationKey);
					
					if (isRssScrubbed && blog.Hub == null)
						Head.AddRssAutoDiscovery(string.Format("{0} - {1}", weblogName, ResourceManager.GetString("Weblog_CommentsRSS_Title")), Globals.FullPath(rssCommentUrl), CurrentCSContext.Context);
					else if (CurrentCSContext.SiteSettings.EnableSecureSyndication)
						Head.AddRssAutoDiscovery(string.Format("{0} - {1}", weblogName, ResourceManager.GetString("Weblog_CommentsRSS_Title")), Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(rssCommentUrl, CurrentCSContext.User)), CurrentCSContext.Context);
				}

				WeblogPost post = GetCurrent<WeblogPost>();
				// The per-post comment feed additionally requires a current post that is not
				// locked.
				if (post != null && (blog.EnableCommentsOverride && blog.EnableRssCommentFeedsOverride) && !post.IsLocked)
				{
					string rssCommentPostUrl;
					if (blog.Hub == null)
						rssCommentPostUrl = urls.RssComments(CurrentCSContext.QueryString["App"], post.PostID);
					else
						rssCommentPostUrl = urls.HubRssComments(blog.Hub.ApplicationKey, post.PostID);
					
					if (isRssScrubbed && blog.Hub == null)
						Head.AddRssAutoDiscovery(string.Format("{0} - {1}", post.Subject, ResourceManager.GetString("Weblog_CommentsRSS_Post")), Globals.FullPath(rssCommentPostUrl), CurrentCSContext.Context);
					else if (CurrentCSContext.SiteSettings.EnableSecureSyndication)
						Head.AddRssAutoDiscovery(string.Format("{0} - {1}", post.Subject, ResourceManager.GetString("Weblog_CommentsRSS_Post")), Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(rssCommentPostUrl, CurrentCSContext.User)), CurrentCSContext.Context);
				}
					
				// RSD and wlwmanifest links, keyed by the blog's application key, are added only
				// for blogs without a hub.
				if (blog.Hub == null)
				{
					Head.AddRawContent(string.Format("<link rel=\"EditURI\" type=\"application/rsd+xml\" title=\"RSD\" href=\"{0}\" />",
						Globals.FullPath(BlogUrls.Instance().RSD(blog.ApplicationKey))
						), CurrentCSContext.Context);

					Head.AddRawContent(string.Format("<link rel=\"wlwmanifest\" type=\"application/wlwmanifest+xml\" title=\"WLWManifest\" href=\"{0}\" />",
						Globals.FullPath(BlogUrls.Instance().WLWManifest(blog.ApplicationKey))
						), CurrentCSContext.Context);
				}
			}
			
			// The base headers are added after all blog-specific ones.
			base.AddHeaders();
		}

		
		protected override void AddSearchFilters()
		{
			base.AddSearchFilters();

			Weblog blog = GetCurrent<Weblog>();
			if (blog != null)
			{
				// The blog name is HTML-decoded before it is formatted into the filter label.
				SearchForm.AddSectionToSearch(blog.SectionID, string.Format(ResourceManager.GetString("weblog_searchfilter"), System.Web.HttpUtility.HtmlDecode(blog.Name)), CurrentCSContext.Context);
			}
							
			Group group = GetCurrent<Group>();
			// A group becomes a search filter only if it belongs to the weblog application.
			if (group != null && group.ApplicationType == ApplicationType.Weblog)
			{
				SearchForm.AddGroupToSearch(group.GroupID, string.Format(ResourceManager.GetString("group_searchfilter"), System.Web.HttpUtility.HtmlDecode(group.Name)), CurrentCSContext.Context);				
			}
		}
		
		//WORKAROUND TO UPDATE THEME DATA FROM THE PERVIOUS VERSION OF THEME DATA
		private void CheckUpgradeThemeData()
		{
			Weblog blog = GetCurrent<Weblog>();
			if (blog != null)
			{
				// The attributes are first checked on the current blog copy. The blog is then
				// reloaded and checked again, so work happens only if the reloaded copy still
				// holds them.
				if (!string.IsNullOrEmpty(blog.GetExtendedAttribute("SecondaryCSS")) || !string.IsNullOrEmpty(blog.GetExtendedAttribute("CSSOverride")))
				{
					blog = Weblogs.GetWeblog(blog.SectionID, false, true);
					if (!string.IsNullOrEmpty(blog.GetExtendedAttribute("SecondaryCSS")) || !string.IsNullOrEmpty(blog.GetExtendedAttribute("CSSOverride")))
					{
						string weblogThemeName = ((Blogs.Components.BlogsContext)CurrentCSContext.ApplicationContexts[ApplicationType.Weblog]).WeblogTheme;
						var siteTheme = ThemeConfigurationDatas.GetThemeConfigurationData(weblogThemeName, WeblogConfiguration.Instance().ThemeLocation, blog.SectionID, false);

						if (!string.IsNullOrEmpty(blog.GetExtendedAttribute("SecondaryCSS")))
						{
							var property = siteTheme.GetProperty("secondaryCssUrl");
							if (property != null && property.SelectableValues != null)
							{
								foreach (var pV in property.SelectableValues)
								{
									// Picks the first selectable value ending with the stored
									// name, ignoring case; a stored "blue.css" matches a value
									// ending in "/Blue.css".
									if (pV.Value.EndsWith(blog.GetExtendedAttribute("SecondaryCSS"), StringComparison.InvariantCultureIgnoreCase))
									{
										siteTheme.SetStringValue(property.ID, pV.Value);
										break;
									}
								}
							}
						}

						if (!string.IsNullOrEmpty(blog.GetExtendedAttribute("CSSOverride")))
						{
							var property = siteTheme.GetProperty("cssOverrides");
							// The override text is copied only into a plain-text property.
							if (property != null && property.DataType == Valbeto.DynamicConfiguration.Components.PropertyType.PlainText)
								siteTheme.SetStringValue(property.ID, blog.GetExtendedAttribute("CSSOverride"));
						}

						//SAVE
						siteTheme.Commit();
						// The legacy attributes are cleared after the theme is committed, so the
						// next request finds nothing to migrate.
						blog.SetExtendedAttribute("SecondaryCSS", null);
						blog.SetExtendedAttribute("CSSOverride", null);

						Weblogs.Update(blog);
						// Reloads the same URL so the page renders with the migrated theme data.
						CurrentCSContext.Context.Response.Redirect(CurrentCSContext.RawUrl);
					}
				}
			}
		}

		/// <summary>
		/// {0} is the blog's FeedBurner user name and {1} the post's full URL.
		/// </summary>
		static readonly string feedBurnerStatsWithPost = "<script src=\"http://feeds.feedburner.com/~s/{0}?i={1}\" type=\"text/javascript\" charset=\"utf-8\"></script> ";
		static readonly string feedBurnerStats = "<script src=\"http://feeds.feedburner.com/~s/{0}\" type=\"text/javascript\" charset=\"utf-8\"></script> ";
	}
}
