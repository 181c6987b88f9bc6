using Minonex.WVH;

namespace Minonex.Services.msftpsvc.Backend
{
	public partial class msftpVirtualServiceComponent
	{
		/// <summary>
		/// Users of a name-based site reach their folders through a virtual directory of their
		/// own under the server's default FTP site (made by UserProvision). Once the site is
		/// destroyed or has its own IP, those directories go, and with removePermissions the
		/// users' read right on the default site's root too.
		/// </summary>
		private void CleanupUserVDirs(bool removePermissions)
		{
			VirtualServiceComponentUserData[] users = GetUserList();
			if (users == null)
				return;
			foreach (VirtualServiceComponentUserData user in users)
			{
				m_RemoteObject.DeleteVDUnderDefaultFTPSite(user.UserName, removePermissions);
			}
		}
	}
}
