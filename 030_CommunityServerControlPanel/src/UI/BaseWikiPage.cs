/*
 * Base page for wiki control-panel screens. It installs a wiki page context, requires Moderate
 * permission on the selected wiki, and remembers that selection in a per-user cookie.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components;

using CommunityServer.Wikis.Components;



namespace CommunityServer.ControlPanel.UI
{
	public class BaseWikiPage : PanelPage
	{

		public BaseWikiPage()
		{
			CSControlUtility.SetPageContext(new CommunityServerWeb.ControlPanel.UI.CPWikiPageContext(this));
		}

		
		protected override void Authorize()
		{
			base.Authorize();

			Wiki w = WikiLookUp();

			// WikiLookUp runs here, so CurrentWiki is filled before Load for every page deriving
			// from this one.
			WikiPermissions.AccessCheck(w, Permission.Moderate, CSContext.Current.User);

			SetLocation();

		}



		public void SetCookie(Wiki w)
		{
			if (w == null)
				return;

			CSContext context = CSContext.Current;
			// The cookie name combines the site, the user and "wiki", so each user on each site
			// keeps a separate selection.
			HttpCookie cookie = context.Context.Request.Cookies[CreateApplicationCookieName(context, "wiki")];
			if (cookie == null)
				cookie = new HttpCookie(CreateApplicationCookieName(context, "wiki"));

			cookie.Values["WikiID"] = w.ID.ToString();
			// Every call rewrites the expiry to thirty days from now, so an actively used
			// selection keeps renewing.
			cookie.Expires = DateTime.Now.AddDays(30);
			context.Context.Response.Cookies.Add(cookie);

		}

		Wiki _wiki = null;
		/// <summary>
		/// Resolves the wiki once per request and caches it in _wiki. A positive WikiID in the
		/// query string wins and is saved to the cookie; otherwise the cookie's WikiID is used.
		/// Failing both, the single existing wiki is chosen, and if that also fails the user is
		/// redirected to switch.aspx.
		/// </summary>
		protected virtual Wiki WikiLookUp()
		{
			if (_wiki == null)
			{
				CSContext context = CSContext.Current;

				if (context.GetIntFromQueryString("WikiID", -1) > 0)
				{
					_wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(context.GetIntFromQueryString("WikiID", -1));
					SetCookie(_wiki);
				}
				else
				{
					HttpCookie cookie = context.Context.Request.Cookies[CreateApplicationCookieName(context, "wiki")];

					if (cookie != null && !Globals.IsNullorEmpty(cookie.Values["WikiID"]))
					{
						// int.Parse sits outside the try, so a non-numeric cookie value throws;
						// only errors from GetWiki itself are swallowed, leaving _wiki null.
						int wikiID = int.Parse(cookie.Values["WikiID"]);
						try
						{
							_wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(wikiID);
						}
						catch {}
			
					}	
				}
				//if null, but user only has one wiki, get him to that default wiki..
				if (_wiki == null && ((WikiApplication)ApplicationSet.Applications[ApplicationType.Wiki]).WikiCount < 50)
				{
					PagedSet<Wiki> wikis = CommunityServer.Wikis.Components.Wikis.GetWikis(0,10);
					if (wikis != null && wikis.Items != null && wikis.Items.Count == 1)
					{
						_wiki = wikis.Items[0];
						SetCookie(_wiki);
					}
				}

				// Skipping the redirect on switch.aspx itself keeps that page from redirecting to
				// itself.
				if (_wiki == null && !Request.RawUrl.Contains("switch.aspx"))
				{
					//send user to switch page
					Response.Redirect("switch.aspx");
				}
			}
			return _wiki;
		}

		public Wiki CurrentWiki
		{
			// Returns the cached value without triggering a lookup.
			get { return _wiki;}
		}

		protected void RefreshCurrentWiki()
		{
			// Clearing the cache forces WikiLookUp to resolve from the query string and cookie
			// again.
			_wiki = null;
			WikiLookUp();
		}

	}
}
