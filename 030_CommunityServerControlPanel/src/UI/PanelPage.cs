/*
 * Base for all control-panel pages. It installs the control-panel page context, turns off response
 * caching and runs Authorize during OnInit, so access checks finish before Load. Subclasses extend
 * Authorize by calling the base first. The page also provides a per-site, per-user cookie name and
 * a cached current user.
 */
using System;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Web.UI;   
using System.Web.UI.WebControls;

using CommunityServer.Controls;

using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components; 

namespace CommunityServer.ControlPanel.UI
{
	public class PanelPage : CSConfirmationPage
	{
		protected readonly string controlPanelResourceFile = "ControlPanelResources.xml";		
		
		public PanelPage()
		{
			CSControlUtility.SetPageContext(new CPPageContext(this));
		}

		protected string CreateApplicationCookieName(CSContext context, string app)
		{
			// Joins SettingsID, Username and app with underscores; for example 1000, "admin" and
			// "wiki" give "1000_admin_wiki".
			return string.Format("{0}_{1}_{2}", context.SettingsID, context.User.Username, app);
		}
		protected void SetLocation()
		{
			UsersOnline.PrivateLocation();
		}

		protected CSContext CurrentCSContext
		{
			get { return CSContext.Current; }
		}

		public void SetTitle(string title)
		{
			CSControlUtility.Instance().SetTitle(title, false, false, this);
		}
		public bool ShowHelpIcons
		{
			get { return Globals.SafeBool(CurrentUser.GetExtendedAttribute("CPShowHelpIcons"), true); }
		}

		User user = null;
		public override User CurrentUser
		{
			get
			{
				// The user is read once per page instance and reused afterwards.
				if (user == null)
					user = CSContext.Current.User;
				return user;
			}
		}

		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);
			Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
			Authorize();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected virtual void Authorize()
		{
			CSContext context = CSContext.Current;

			if(!context.IsAuthenticated)
			{
				// Unauthenticated requests go to the site login URL.
				Response.Redirect(Globals.GetSiteUrls().Login);
				return;
			}
		}
	}
}
