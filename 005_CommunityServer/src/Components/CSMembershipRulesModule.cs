using System;
using System.Web;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// This ICSModule implementation provides some built-in membership rules that take 
	/// effect through the main Community Server ICSEvent classes.
	/// </summary>
	public class CSMembershipRulesModule : ICSModule
	{
		public CSMembershipRulesModule()
		{
		}

		/// <summary>
		/// The main entry point to ICSModule objects.
		/// </summary>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.UserKnown += new CSUserEventHandler(csa_UserKnown);
			csa.AuthorizePost += new CSUserEventHandler(csa_AuthorizePost);
		}

		private void csa_UserKnown(User user, CSEventArgs e)
		{
			// The flag is cleared before the redirect; the redirect ends the response, so any
			// later ban check is not reached in this request.
			if (user.ForceLogin)
			{
				Users.ToggleForceLogin(user);
				HttpContext.Current.Response.Redirect(Globals.GetSiteUrls().Logout, true);
			}

			// A ban whose end time has passed is lifted on the user's next visit.
			if (user.IsBanned && DateTime.Now > user.BannedUntil)
			{
				user.AccountStatus = UserAccountStatus.Approved;
                user.BannedUntil = DateTime.Now;
				Users.UpdateUser(user);
				
			}

		}

		private void csa_AuthorizePost(User user, CSEventArgs e)
		{
			// Posting is blocked only while the ban is still running; an expired ban was already
			// lifted in csa_UserKnown.
			if (user.IsBanned && DateTime.Now <= user.BannedUntil)
			{
				HttpContext.Current.Response.Redirect(Globals.GetSiteUrls().UserBanned, true);
			}
		}
	}
}
