/*
 * Adds forum-specific steps to the page context lifecycle: marking the current thread read,
 * checking View permission on the current forum, registering forum and group search filters, and
 * emitting RSS auto-discovery links and meta keywords. The current forum, thread, post and group
 * come from GetCurrent, so each hook works on whatever the page resolved. Pages whose rewritten
 * URL name is forums.post_Report skip the read marking, the forum permission check and the search
 * filters.
 */
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumPageContext : CSPageContext
	{
		public ForumPageContext(System.Web.UI.Page page) : base(page)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The base initialisation runs first. MarkThreadRead ignores anonymous users and
			// records each thread in page.Items, so a thread is marked at most once per request.
			if (this.CurrentCSContext.RewrittenUrlName != "forums.post_Report")
			{
				Thread thread = this.GetCurrent<Thread>();
				if (thread != null)
				{
					ForumControlUtility.Instance().MarkThreadRead(this.CurrentPage, thread);
				}
			}
		}

		protected override void CheckPermission()
		{
			if (this.CurrentCSContext.RewrittenUrlName != "forums.post_Report")
			{
				Forum forum = this.GetCurrent<Forum>();
				if (forum != null)
				{
					// The forum's View permission is checked for the current user before the base
					// permission checks run.
					Permissions.AccessCheck(forum, Permission.View, this.CurrentCSContext.User);
				}
			}
			base.CheckPermission();
		}


		protected override void AddSearchFilters()
		{
			base.AddSearchFilters();

			if (this.CurrentCSContext.RewrittenUrlName != "forums.post_Report")
			{
				Forum forum = this.GetCurrent<Forum>();
				if (forum != null)
				{
					CommunityServer.Controls.SearchForm.AddSectionToSearch(forum.SectionID, string.Format(ResourceManager.GetString("forum_searchfilter"), HttpUtility.HtmlDecode(forum.Name)), this.CurrentCSContext.Context);
				}

				Group group = this.GetCurrent<Group>();
				if (group != null && group.ApplicationType == ApplicationType.Forum)
				{
					CommunityServer.Controls.SearchForm.AddGroupToSearch(group.GroupID, string.Format(ResourceManager.GetString("group_searchfilter"), HttpUtility.HtmlDecode(group.Name)), this.CurrentCSContext.Context);
				}
			}
		}

		protected override void AddHeaders()
		{
			if (ForumConfiguration.Instance().EnableForumsRSS)
			{
				//aggregate
				ForumUrls furls = ForumUrls.Instance();
				Forum forum = this.GetCurrent<Forum>();
				// The site-wide aggregate feed is offered only when the forum is absent or not
				// hub-hosted, and only in the forums application. When secure syndication is
				// enabled, signed-in users get a URL that carries their user-name token.
				if ((forum == null || forum.Hub == null) && CurrentApplicationType == ApplicationType.Forum)
				{
					string url = null;
					if (!this.CurrentCSContext.User.IsAnonymous && this.CurrentCSContext.SiteSettings.EnableSecureSyndication)
					{
						url = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(furls.RssAggregate(ThreadViewMode.Full), this.CurrentCSContext.User));
					}
					else
					{
						url = Globals.FullPath(furls.RssAggregate(ThreadViewMode.Full));
					}

					if (url != null)
					{
						Head.AddRssAutoDiscovery(ResourceManager.GetString("Forums_AggregateForumsRSS"), url, this.CurrentCSContext.Context);
					}
				}

				//forum
				if (forum != null)
				{
					string url = null;

					string name = forum.Name;
					// Hub forums get the forums application name appended to the link title, for
					// example "General - Forums". They get a hub feed URL only when secure
					// syndication is enabled.
					if (forum.Hub != null)
					{
						name = name + " - " + ApplicationSet.Applications[ApplicationType.Forum].Name;
					}


					if (forum.Hub == null)
					{
						url = furls.RssForum(forum.SectionID, ThreadViewMode.Full);
					}
					else
					{
						if (CSContext.Current.SiteSettings.EnableSecureSyndication)
						{
							url = furls.HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Full);
						}
					}

					// If anonymous users can view the forum, the plain full feed URL is used.
					// Otherwise a per-user token URL is used when secure syndication is on, and no
					// link is added when it is off.
					if (Permissions.ValidatePermissions(forum, Permission.View, Users.GetAnonymousUser(true)))
					{
						url = Globals.FullPath(url);
					}
					else if (this.CurrentCSContext.SiteSettings.EnableSecureSyndication)
					{
						url = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(url, this.CurrentCSContext.User));
					}
					else
					{
						url = null;
					}


					if (url != null)
					{
						Head.AddRssAutoDiscovery(name, url, this.CurrentCSContext.Context);
					}

					//thread
					Thread thread = this.GetCurrent<Thread>();
					if (thread != null)
					{
						string url1 = null;

						// The thread feed follows the same hub and permission rules as the forum
						// feed, keyed by thread.PostID.
						if (forum.Hub == null)
						{
							url1 = furls.RssPost(forum.SectionID, thread.PostID);
						}
						else
						{
							if (CSContext.Current.SiteSettings.EnableSecureSyndication)
							{
								url1 = furls.HubForumPostRss(forum.Hub.ApplicationKey, thread.PostID);
							}
						}

						if (Permissions.ValidatePermissions(forum, Permission.View, Users.GetAnonymousUser(true)))
						{
							url1 = Globals.FullPath(url1);
						}
						else if (this.CurrentCSContext.SiteSettings.EnableSecureSyndication)
						{
							url1 = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(url1, this.CurrentCSContext.User));
						}
						else
						{
							url1 = null;
						}

						if (url1 != null)
						{
							Head.AddRssAutoDiscovery(thread.Subject, url1, this.CurrentCSContext.Context);
						}
					}
				}
			}

			ForumPost post = this.GetCurrent<ForumPost>();
			// Post categories become meta keywords, so categories a and b give "a, b". This runs
			// whether or not forum RSS is enabled, and before the base headers are added.
			if (post != null && post.Categories != null && post.Categories.Length > 0)
			{
				Head.AddMetaKeywords(string.Join(", ", post.Categories), this.CurrentCSContext.Context);
			}

			base.AddHeaders();
		}
	}
}
