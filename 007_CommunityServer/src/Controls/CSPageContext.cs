/*
 * Runs a page's setup sequence and then its footer work by attaching to the ASP.NET page
 * lifecycle. ExecuteInitialization is attached to LoadComplete, PreRender and PreRenderComplete. A
 * flag makes only the first of those events that fires do the work. That work is Initialize,
 * CheckPermission, AddSearchFilters and AddHeaders, always in that order. AddFooters runs at
 * PreRenderComplete. Every step is virtual and reads the request's CSContext, which is fetched
 * lazily and cached, so subclasses can replace single steps.
 */
using System;
using System.Text;
using CommunityServer.Components;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace CommunityServer.Controls
{
	public class CSPageContext : IPageContext
	{
		public CSPageContext(System.Web.UI.Page page)
		{
			_page = page;
			// The same handler is attached to three events so that initialization still happens if
			// an earlier event does not fire; the flag makes the later calls do nothing.
			_page.LoadComplete += ExecuteInitialization;
			_page.PreRender += ExecuteInitialization;
			_page.PreRenderComplete += ExecuteInitialization;
			// This handler is attached after the initialization handler on the same event, and
			// handlers run in the order they were added, so headers are always added before
			// footers.
			_page.PreRenderComplete += ExecuteCompletion;
	    }

		void ExecuteInitialization(object sender, EventArgs e)
		{
			if(!_initializationComplete)
			{
				Initialize();
				CheckPermission();
				AddSearchFilters();
				AddHeaders();
				// The flag is set only after all four steps finish; if one of them throws, a later
				// lifecycle event runs the whole sequence again.
				_initializationComplete = true;
			}
		}

		void ExecuteCompletion(object sender, EventArgs e)
		{
			AddFooters();
		}

		protected virtual void Initialize()
		{

		}

		/// <summary>
		/// Checks view permission on the current section and read permission on the current hub,
		/// and redirects to the hub's access-denied page when the hub check fails.
		/// </summary>
		protected virtual void CheckPermission()
		{
			Section section = GetCurrent<Section>();
			UserInvitation invitation = GetCurrent<UserInvitation>();
			if(section != null)
			{
				

				// An invitation tied to this same section skips the section view check; an
				// invitation for another section does not.
				if(invitation == null || invitation.Section != section)
				{

					// The report page and the hub access-denied page are exempt from the section
					// check.
					if (CurrentCSContext.RewrittenUrlName != "forums.post_Report"
						&& CurrentCSContext.RewrittenUrlName != "hubs.hub_accessdenied"
						) 
					{
						Permissions.AccessCheck(section, Permission.PERMISSION_VIEW, CurrentCSContext.User);
					}
				}
			}

			CommunityServer.Hubs.Components.Hub hub = GetCurrent<CommunityServer.Hubs.Components.Hub>();
			if (hub != null)
			{
				// Skipped on the access-denied page itself, so the redirect below is not triggered
				// again by its own target.
				if (CurrentCSContext.RewrittenUrlName != "hubs.hub_accessdenied")
				{
					// Redirects either when read permission fails, or when the current application
					// is not the hub and the hub configuration disables that sub-application.
					if (!Permissions.ValidatePermissions(hub, Permission.PERMISSION_READ, CurrentCSContext.User)
						|| (CurrentApplicationType != Components.ApplicationType.Hub && Hubs.Components.HubConfiguration.Instance().IsSubApplicationDisabled(CurrentApplicationType)
						))
						_csContext.Context.Response.Redirect(CommunityServer.Hubs.Components.HubUrls.Instance().AccessDenied(hub.ApplicationKey));
				}
			}
		}

		protected virtual void AddSearchFilters()
		{
			if(CurrentCSContext.Tags != null && CurrentCSContext.Tags.Length > 0)
				Components.SearchForm.AddTagsToSearch(CurrentCSContext.Tags, ResourceManager.GetString("tags_searchfilter"), CurrentCSContext.Context);

			User user = CurrentCSContext.GetCurrent<User>();
			// Anonymous users get no user search filter, even when one is the current user.
			if(user != null && !user.IsAnonymous)
				Components.SearchForm.AddUsersToSearch(user.UserID, string.Format(ResourceManager.GetString("user_searchfilter"), user.DisplayName), CurrentCSContext.Context);
		}

		protected virtual void AddHeaders()
		{
			if (CurrentCSContext.SiteSettings.EnableRobotsMetaTags)
			{
				// The robots tag is written only when the site setting is on; indexability of the
				// rewritten URL chooses between index and noindex.
				if (CurrentCSContext.RewrittenUrlIsIndexable)
					Head.AddMetaTag("robots", "index,follow", CurrentCSContext.Context);
				else
					Head.AddMetaTag("robots", "noindex,follow", CurrentCSContext.Context);
			}

			CommunityServer.Hubs.Components.Hub hub = GetCurrent<CommunityServer.Hubs.Components.Hub>();
			if(hub != null)
			{
				String rssFeed = null;
				string rssFeedTitle = hub.Name;

				// Publicly readable hubs get the plain feed URL. Otherwise a signed-in user gets a
				// URL carrying a user-name token, but only when secure syndication is enabled. In
				// any other case no feed link is added.
				if (Permissions.ValidatePermissions(hub, Permission.PERMISSION_VIEW, Users.GetAnonymousUser(true)))
				{
					rssFeed = Globals.FullPath(CommunityServer.Hubs.Components.HubUrls.Instance().Rss(hub.ApplicationKey));	
				}
				else
				{
					if (!CurrentCSContext.User.IsAnonymous && CurrentCSContext.SiteSettings.EnableSecureSyndication)
						rssFeed = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(CommunityServer.Hubs.Components.HubUrls.Instance().Rss(hub.ApplicationKey), CurrentCSContext.User));
				}

				if (rssFeed != null) {
					Head.AddRssAutoDiscovery(rssFeedTitle, rssFeed, CurrentCSContext.Context);
				}
			}

			// Adds four auto-discovery feeds for the user in context: announcements, comments,
			// activity and friends' activity. Each feed title is filled in with the user's display
			// name.
			User user = GetCurrent<User>();
			if(user != null)
			{
				string rssUrl = SiteUrls.Instance().UserAnnouncementsRss(user.Username);
				string rssTitle = string.Format(ResourceManager.GetString("ViewUserProfile_Tab_UserAnnouncements"), user.DisplayName);
				Head.AddRssAutoDiscovery(rssTitle, rssUrl, CurrentCSContext.Context);
				
				rssUrl = SiteUrls.Instance().UserCommentsRss(user.Username);
				rssTitle = string.Format(ResourceManager.GetString("ViewUserProfile_Tab_UserComments"), user.DisplayName);
				Head.AddRssAutoDiscovery(rssTitle, rssUrl, CurrentCSContext.Context);
				
				rssUrl = SiteUrls.Instance().UserActivitiesRss(user.Username);
				rssTitle = string.Format(ResourceManager.GetString("ViewUserProfile_UserActivity"), user.DisplayName);
				Head.AddRssAutoDiscovery(rssTitle, rssUrl, CurrentCSContext.Context);

                rssUrl = SiteUrls.Instance().UserFriendsActivityRss(user.Username);
                rssTitle = string.Format(ResourceManager.GetString("ViewUserProfile_UserFriendsActivity"), user.DisplayName);
                Head.AddRssAutoDiscovery(rssTitle, rssUrl, CurrentCSContext.Context);
            }
        }

		protected virtual void AddFooters()
		{
			// The configured snippet is registered as a startup script exactly as stored, and only
			// when it is not empty.
			if (!string.IsNullOrEmpty(CurrentCSContext.SiteSettings.GoogleAnalytics))
			{
				CSControlUtility.Instance().RegisterStartupScript(CurrentPage, typeof(System.Web.UI.Page), "GoogleAnalytics", CurrentCSContext.SiteSettings.GoogleAnalytics, false);
			}
		}

		#region Properties
		/// <summary>
		/// Fetched from CSContext.Current on first use and kept for the life of this object.
		/// </summary>
		public CSContext CurrentCSContext
		{
			get
			{
				if(_csContext == null)
					_csContext = CSContext.Current;

				return _csContext;
			}
		}

		public Page CurrentPage
		{
			get { return _page; }
		}

		public virtual CommunityServer.Components.ApplicationType CurrentApplicationType
		{
			get
			{
				return CurrentCSContext.ApplicationType;
			}
		}

		public virtual T GetCurrent<T>()
			where T:class
		{
			return CurrentCSContext.GetCurrent<T>();
		}

		public virtual T GetCurrent<T>(CommunityServer.Components.ApplicationType applicationType)
			where T:class
		{
			// Reads from the context of the given application type instead of the current one.
			return CurrentCSContext.ApplicationContexts[applicationType].GetCurrent<T>();
		}
		#endregion

		#region Members
		private bool _initializationComplete;
		private Page _page;
		private CSContext _csContext;
		#endregion

	}
}
