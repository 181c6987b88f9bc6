using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.WebHosting.Backend
{
	public partial class WebHostingVirtualService
	{
		/// <summary>
		/// Each user's disk usage (MB, two decimals) by user name: the size of the user's home folder. The
		/// front end's user disk usage list (073 WebHostingVSCBackend.GetUserDiskUsage) shows it.
		/// </summary>
		[SvcMethod(UpdateMode.DataAccess)]
		public EDictionary GetUserDiskUsage()
		{
			EDictionary ed = new EDictionary();
			foreach (VirtualServiceUserData user in GetUserList())
			{
				WebHosting_VSCU_Config userconfig = (WebHosting_VSCU_Config)user.config.GetMapper(typeof(WebHosting_VSCU_Config));
				ed[user.UserName] = m_RemoteObject.GetDiskUsage(userconfig.homedir).ToString("F2");
			}
			return ed;
		}
	}
}
