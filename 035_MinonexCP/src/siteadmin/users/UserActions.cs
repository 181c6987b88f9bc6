/*
 * Shows a user's service shortcuts grouped by service, with each group built from a virtual
 * service component's plugin. Clicking a shortcut stores the user, component and component-user
 * keys in login-level data, then redirects to the shortcut's URL without ending the response.
 */
namespace Minonex.CP.siteadmin.users {
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI;
	using Minonex.Lib.Backend;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.ShortCut;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.services;
	using ServiceManager = Minonex.CP.services.ServiceManager;

	public class UserActions : UserPage {
		protected override void RenderCanvas() {
			Html page = new Html();
			
			UserActionsShortcuts list =
				new UserActionsShortcuts(UserInfo, 
					new EventHandler(OnServiceClick));
			
			HelpId = "user_actions"; 

			page += list;

			SetHtml(page);
		}

		protected override void InitializePageData() {}

		private void OnServiceClick(object sender, EventArgs e) {
			VSCULinkButton button = (VSCULinkButton)sender;
			Globals.LoginLevelData["SelectedUser"] = UserID;
			Globals.LoginLevelData["SelectedVirtualServiceComponent"] = button.VSCKey;
			Globals.LoginLevelData["SelectedVirtualServiceComponentUser"] = button.VSCUKey;
			Response.Redirect(button.Url, false);
		}
	}

	/// <summary>
	/// UserActionsShortcuts uses a ShortcutTable to list 
	/// all shorcuts users have available for their services.
	/// </summary>
	public class UserActionsShortcuts : ShortCutTable, IGlobalization {
		/// <summary>
		/// Maps a service's primary key to its section, so components of the same service share one
		/// section.
		/// </summary>
		private Hashtable _serviceSectionCollection;

		private ShortCutSection _ServiceSection(ServiceKey sid, string displayName) {
			string serviceKey = sid.getPrimaryKey();
			if (_serviceSectionCollection.ContainsKey(serviceKey))
				return (_serviceSectionCollection[serviceKey] as ShortCutSection);
			ShortCutSection section = new ShortCutSection(displayName);
			// A section is appended to Sections when its service is first seen, so sections appear
			// in the order services are first met.
			Sections.Add(section);
			_serviceSectionCollection[serviceKey] = section;
			return section;
		}

		public UserActionsShortcuts(UserInfo userInfo, EventHandler eventHandler) {
			string name = userInfo.User.FullName;
			// Falls back to the user name when the full name is null or empty.
			if (name == null || name == "")
				name = userInfo.User.UserName;

			Title = string.Format(_("MSGID_818"), name);
			_serviceSectionCollection = new Hashtable();

			foreach (VirtualServiceComponentUserData vscuData in userInfo.ServiceOptions) {
				Minonex.WVH.ServiceFrontendPlugin.IVirtualServiceComponentUser vscu =
					ServiceManager.GetVirtualServiceComponentUser(vscuData);
				// A component with no plugin or no parent action links is skipped, so its service
				// gets no section unless another component supplies one.
				if(vscu == null) continue;
				// The plugin is given the site's component data before its links and URLs are
				// read.
				vscu.VirtualServiceComponentData =
					Globals.GetSiteVSCData(vscuData.VirtualServiceComponentID.ID);

				Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[] slinks =
					vscu.ParentActionURLs;

				if (slinks == null) continue;
				ShortCutGroup section = 
					new ShortCutGroup(vscu.IconURL, vscuData.Name, vscu.OverviewPageURL);

				foreach(Minonex.WVH.ServiceFrontendPlugin.ShortcutLink longcut in slinks) {
					VirtualServiceComponentKey vsckey = vscuData.VirtualServiceComponentID;
					VirtualServiceComponentUserKey vscukey = vscuData.VirtualServiceComponentUserID;
					section.ShortCuts.Add(new VSCUShortCut(longcut.Text, longcut.Url, vsckey, vscukey, eventHandler));
				}

				ShortCutSection serviceSection = _ServiceSection(vscuData.ServiceID,
								base._(vscuData.ServiceDisplayName));

				serviceSection.Groups.Add(section);

			}
		}

		/// <summary>
		/// This explicit interface implementation forwards to the base translator.
		/// </summary>
		string IGlobalization._(string text) {
			return base._(text);
		}
	}

	internal class VSCUShortCut : ShortCut {
		VSCULinkButton m_Button;

		public VSCUShortCut(string title, string url, VirtualServiceComponentKey vsckey, 
				VirtualServiceComponentUserKey vscukey, EventHandler handler) : base(title, url) {
			// The button carries the keys and URL that the click handler reads to set login-level
			// data and redirect.
			m_Button = new VSCULinkButton();
			m_Button.Text = Title;
			m_Button.Click += handler;
			m_Button.Url = url;
			m_Button.VSCKey = vsckey;
			m_Button.VSCUKey = vscukey;
		}

		public override Control Render() {
			return m_Button;
		}
	}
}
