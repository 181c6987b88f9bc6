/*
 * Declares the IIS back end's operations: provisioning and teardown of sites, subdomains and user
 * sites, bindings, MIME maps, virtual directories, custom errors, application pools, folder
 * permissions and start/stop. The methods taking a Hashtable or ArrayList by ref can hand results
 * back in that same object; for example, ProvisionW3SVCsubdomain writes "Index" and
 * ProvisionW3SVCUser writes "HomeDir".
 */
using System.Collections;
using System.DirectoryServices;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// What the IIS web server object (w3svcBackendServer) offers the w3svc plug-ins, in-process or
	/// over .NET Remoting (tcp://server:19638/w3svc).
	/// </summary>
	public interface w3svcRemotingInterface
	{
		void AddHostHeader(int index, string siteip, string binding);
		void AddMimeMap(string ext, string mimetype, int siteindex);
		void CleanupUserDirs(string userName, string AnonymousUserName,string RootDir, string ShortUserName);
		void CreateCustomErrorFile(string path, string fileName, byte[] fileData);
		void CreateVirtualDirectory(int index, string parentpath, string name, string domainfstroot, string path, bool createcontentdir);
		/// <summary>
		/// Takes down a subdomain site made by ProvisionW3SVCsubdomain.
		/// </summary>
		void DeleteSubDomain(string metaid);
		void DestroyW3SVC(ref Hashtable ht);
		void DestroyW3SVCUser(ref Hashtable ht);
		void EditHostHeader(int index, string siteip, string oldbinding, string newbinding);
		Hashtable GetApplicationPoolList();
		Hashtable GetApplicationPoolProperties(string poolname);
		string GetCustomError(int index, string errorcode);
		/// <summary>
		/// Returns -1 when no site has this name; CheckSubDomain treats -1 as the name being free.
		/// </summary>
		int GetSiteIndex(string servercomment);
		string GetSiteName(int siteindex);
		string GetVirtualDirectoryPath(int index, string parentPath, string name);
		long GetW3SVCStat(string OrgName);
		string[] ListASPNetVersions();
		ArrayList ListCustomErrors(int index);
		ArrayList ListHostHeader(int index, string siteip, bool ignoreip);
		ArrayList ListHostHeader(int index, string siteip);
		/// <summary>
		/// Hands back the raw metabase property values, which is why System.DirectoryServices is
		/// imported.
		/// </summary>
		PropertyValueCollection ListMimeMap(int index);
		ArrayList ListSubDomains(string subdomainlist);
		ArrayList ListVirtualDirectory(int index, string curdir, string domainfstroot);
		void ProvisionW3SVC(ref Hashtable ht);
		bool RegisterComponent(string path);
		void RemoveCustomError(int index, string errorcode);
		void RemoveHostHeader(int index, string siteip, string binding);
		void RemoveMimeMap(string ext, string mimetype, int siteindex);
		void RemoveVirtualDirectory(int index, string parentpath, string name);
		void SetApplicationPoolProperties(string poolname, ref Hashtable props);
		void SetBandwidthLimitingPage(string SiteIndex, string homedir, bool bSet);
		void SetCustomErrorFile(int index, string errorcode, string path, string domainfstpath, ref Hashtable ht);
		void SetCustomErrorURL(int index, string errorcode, string path, string domainfstpath);
		void SetSitePermissions(string path, string anonymoususer, string[] filterlist);
		void SetUserPermissions(string path, string owneruser, string anonymoususer, string[] filterlist);
		void SetVirtualDirectoryPath(int index, string name, string domainfstroot, string path, bool createcontentdir);
		void StartW3SVC(ref ArrayList al);
		void StartW3SVCUser(ref Hashtable ht);
		void StopW3SVC(ref ArrayList al);
		void StopW3SVCUser(ref Hashtable ht);
		bool UnRegisterComponent(string path);
		void UpdateItemsW3SVC(ref Hashtable ht, ref ArrayList al);
		/// <summary>
		/// Reads SiteName, IPAddress, HomeDir, IISLogDir, AnonymousUserName, EnableDotNet,
		/// ASPNetVersion and SSI, and stores the new site number in "Index" as an int. If setup
		/// fails after the site object is made, the site is removed and the log folder this call
		/// made is deleted before the exception is rethrown.
		/// </summary>
		void ProvisionW3SVCsubdomain(ref Hashtable ht);
		/// <summary>
		/// Needs RootDir, userName, AnonymousUserName, AnonymousUserPassword, SiteIndex, SiteName
		/// and CPUrl. On failure it removes the virtual directory, the folder and the anonymous
		/// account.
		/// </summary>
		void ProvisionW3SVCUser(ref Hashtable ht);
	}
}
