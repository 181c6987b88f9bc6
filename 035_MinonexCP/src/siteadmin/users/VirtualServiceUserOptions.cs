using Minonex.WVH;
using Minonex.CP.common;

namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// A user's service with its components' options, as the user's pages show and edit them (SetConfig fills
	/// it from the user's service). When editing, the site's service is given too: its components are the
	/// ones a user may have, and they can be ticked.
	/// </summary>
	public class VirtualServiceUserOptions : GenericServiceOptionsTable
	{
		private VirtualServiceInfo _siteService;

		public VirtualServiceUserOptions(VirtualServiceInfo siteService, VirtualServiceUserInfo userService) : base(userService)
		{
			_siteService = siteService;
		}

		public VirtualServiceUserOptions(VirtualServiceUserInfo userService, SiteInfo site) : base(userService)
		{
		}

		protected VirtualServiceUserInfo UserService
		{
			get { return ComponentBundle as VirtualServiceUserInfo; }
		}

		public void SetConfig(VirtualServiceUserInfo info)
		{
			SetServiceConfig(info);
			foreach (ComponentData component in info.ComponentList)
				SetServiceComponentConfig(component);
		}

		protected override ServiceOptionsRow CreateServiceOptionsRow(string title, Minonex.WVH.ServiceFrontendPlugin.ServiceComponentForm options, bool isComponent)
		{
			ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);
			if (_siteService != null && isComponent)
				row.IsSelectable = true;
			return row;
		}

		protected override string GetServiceName()
		{
			return _(UserService.Service.ServiceDisplayName);
		}

		protected override string GetServiceVersion()
		{
			return UserService.Service.ServiceVersion;
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			VirtualServiceComponentUserData component = svccomp as VirtualServiceComponentUserData;
			return _(component.DisplayName);
		}
	}
}
