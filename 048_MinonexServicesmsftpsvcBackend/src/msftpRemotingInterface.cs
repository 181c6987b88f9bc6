/*
 * Declares the FTP server object's contract. It has calls that set up, update, start, stop and
 * remove sites and FTP users, and most of these take their settings in a Hashtable. It also has
 * permission, virtual directory and log schedule calls, and most of those name the site by an int
 * index.
 */
using System.Collections;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// What the FTP server object (msftpBackendServer) offers the FTP plug-ins, in-process or over
	/// .NET Remoting (tcp://server:19638/msftpBackendServer).
	/// </summary>
	public interface msftpRemotingInterface
	{
		/// <summary>
		/// Over Remoting a Hashtable arrives as a copy, so only the ref parameters bring the
		/// server's changes back to the caller. The other Hashtable calls return none.
		/// </summary>
		void Provision(ref Hashtable ht);
		void UpdateItems(ref Hashtable ht);
		void Destroy(Hashtable ht);
		void Start(int index);
		void Start(Hashtable ht);
		void Stop(Hashtable ht);
		void SetUserPermissions(string path, string username, bool bEnable);
		void UserProvision(Hashtable ht);
		void UserDestroy(Hashtable ht);
		void UserUpdateItems(Hashtable ht);
		void UserStop(Hashtable ht);
		void UserStart(Hashtable ht);
		void SetSitePermissions(string domainfstpath, string anonuser, string uploadergrpname);
		void DisableUploader(string username, string groupname, string userdir);
		void DeleteVDUnderDefaultFTPSite(string name, bool bremoveperm);
		void CreateVirtualDirectory(Hashtable ht);
		void RemoveVirtualDirectory(int index, string parentpath, string name);
		Hashtable ListVirtualDirectory(int index, string curdir, string domainfstroot);
		Hashtable GetVirtualDirectoryPath(int index, string parentPath, string name);
		void SetVirtualDirectoryPath(Hashtable ht);
		void SetLogSchedule(int index, Hashtable ht);
		int GetLogScheduleProperty(int index, string propertyname);
	}
}
