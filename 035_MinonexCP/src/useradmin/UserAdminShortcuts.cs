/*
 * Builds the user-admin shortcut table: a main section with account and help links, then one
 * section for each virtual service the user has. A suspended service gets a single notice group.
 * An active service gets a group for each component that has a frontend plugin, and each shortcut
 * URL carries the component and component-user IDs as query parameters. A service section that
 * ends up with no groups is left out.
 */
namespace Minonex.CP.useradmin
{
	using System;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.ShortCut;
	using Minonex.CP.Lib;
	using Minonex.CP.services;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;

	public class UserAdminShortcuts : ShortCutTable, IGlobalization
	{
		public ShortCutSection MainSection
		{
			get { return _mainSection; }
		}

		public UserAdminShortcuts(UserInfo uinfo)
		{
			Title = _("MSGID_15");
			Description = _("MSGID_941");
			DisplayHelpTutorial = true;

			_mainSection = new ShortCutSection();
			Sections.Add(_mainSection);

			#region Account Section
			ShortCutGroup accountManagementGroup = new ShortCutGroup(_("MSGID_104"));
			MainSection.Groups.Add(accountManagementGroup);
			accountManagementGroup.ShortCuts.Add(new ShortCut(_("MSGID_19"),"summary/overview.aspx"));
			accountManagementGroup.ShortCuts.Add(new ShortCut(_("MSGID_31"),"summary/edit.aspx"));
			// Skin list
			accountManagementGroup.ShortCuts.Add(new ShortCut(_("Skins"),"skins/uaskinlist.aspx"));

			// The change-password link is hidden when the session was logged in automatically.
			if (!Globals.IsAutoLoggedIn)
			{
				accountManagementGroup.ShortCuts.Add(new ShortCut(_("MSGID_53"),"summary/change_password.aspx"));
			}

			ShortCutGroup helpGroup = new ShortCutGroup(_("MSGID_193"));
			MainSection.Groups.Add(helpGroup);
			string onlineHelpID = "online_help";
			Minonex.Lib.UI.IContextHelp helpWindow = new ContextHelp(onlineHelpID);
			helpGroup.ShortCuts.Add(new ShortCut(_("MSGID_18C4E8E5"), ((HtmlAnchor)helpWindow.getAnchor()).HRef, "online_help_window"));
			#endregion Account Section


			// Service Sections
			foreach(VirtualServiceUserInfo userInfo in uinfo.Services) 
			{
				ShortCutSection virtualServiceSection = new ShortCutSection(
					_(userInfo.User.ServiceDisplayName));
				if(!userInfo.User.Status) // virtual service suspended
				{
					ShortCutGroup group = new ShortCutGroup(null,_("MSGID_629"), null);
					virtualServiceSection.Groups.Add(group);
					Sections.Add(virtualServiceSection);
				} // if suspended
				else 
				{
					foreach(VirtualServiceComponentUserData vscuData in userInfo.Components) 
					{
						IVirtualServiceComponentUser vscu = ServiceManager.GetVirtualServiceComponentUser(vscuData);
						if(vscu == null) // no plugin, no link
							continue;
						// The plugin gets the site's component data before its shortcuts are read.
						vscu.VirtualServiceComponentData = Globals.GetSiteVSCData(vscuData.VirtualServiceComponentID.ID);

						if(!vscuData.Status) // component suspended
						{
							ShortCutGroup group = new ShortCutGroup(null,
								String.Format("{0}{1}",_(vscuData.DisplayName),_("MSGID_274")),null);
							virtualServiceSection.Groups.Add(group);
						} // if suspended
						else 
						{
							VSCUGlobals.SetVirtualServiceComponentUserContext(vscuData);
							ShortcutLink[] shortcuts = vscu.ShortcutURLs;
							if(shortcuts != null) 
							{
								VirtualServiceComponentKey vscID = vscuData.VirtualServiceComponentID;
								VirtualServiceComponentUserKey vscuID = vscuData.VirtualServiceComponentUserID;
								ShortCutGroup vscGroup = new ShortCutGroup(vscu.IconURL, 
									_(vscuData.DisplayName), null);

								foreach(ShortcutLink sc in shortcuts)
								{
									// The link is resolved against the request URL only to check
									// whether it already has a query string; the unresolved sc.Url
									// is what gets used. For example, "edit.aspx" becomes
									// "edit.aspx?vcsid=3&vscuid=7", and "edit.aspx?a=1" becomes
									// "edit.aspx?a=1&vcsid=3&vscuid=7".
									System.Uri u = new System.Uri(Context.Request.Url,sc.Url);
									string separator = (u.Query == "" ? "?" : "&");
									string url = String.Format("{0}{1}vcsid={2}&vscuid={3}",
										sc.Url,separator,
										vscID.ID,
										vscuID.ID);

									vscGroup.ShortCuts.Add(new ShortCut(sc.Text, url, sc.Target));
								}
								virtualServiceSection.Groups.Add(vscGroup);
							}
						}
					} // foreach
					// If none of a service's components had a plugin or shortcuts, the section
					// would show an empty heading, so it is skipped.
					if(virtualServiceSection.Groups.Count > 0)
					{
						Sections.Add(virtualServiceSection);
					}
				} // else not supended
			} // foreach
		}

		/// <summary>
		/// The explicit IGlobalization implementation passes the call to the base class translation
		/// method.
		/// </summary>
		string IGlobalization._(string arg)
		{
			return base._(arg);
		}

		private ShortCutSection _mainSection;

	}//class UserAdminShortcuts
}//namespace Minonex.CP.useradmin
