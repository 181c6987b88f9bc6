using System;
using System.Collections;

namespace Minonex.Remoting.WebHosting
{
	/// <summary>
	/// What the WebHosting server object (WebHostingRemoteService) offers the WebHosting plug-ins, in-process
	/// in appliance mode or over .NET Remoting (tcp://server:19638/WebHosting).
	/// </summary>
	public interface WebHostingInterface
	{
		void ProvisionWebHosting(ref Hashtable ht);
		void DestroyWebHosting(ref Hashtable ht);
		void ExportWebHosting(string homedir, string destdir, string[] excludelist);
		void ImportWebHosting(string srcdir, string homedir);
		void ProvisionWebHostingUser(ref Hashtable ht);
		void DestroyWebHostingUser(ref Hashtable ht);
		void ExportWebHostingUser(string userhomedir, string destdir);
		void ImportWebHostingUser(string srcdir, string userhomedir);
		double GetDiskUsage(string path);
		BandWidth GetBandwidthUsage(string siteName);
		BandWidth GetBandwidthUsage(DateTime start, DateTime end, string siteName);
		string GetServerSubnet();
		string GetNameBasedIP();
		string GetServerIPAddress();
		void UpdateNameBasedIPList(string ip, bool remove);
		IDictionary GetServerNetworkSettings();
		string GetWvhDataPath();
		void SetSitePermissions(string homedir, string siteshortname, string adminname, string[] exclude);
		void SetUserPermissions(string userhomedir, string username);
	}

	/// <summary>A site's traffic in and out of its web and FTP sites (gigabytes, as the usage pages show it) and the servers' sampling intervals.</summary>
	[Serializable]
	public class BandWidth
	{
		public double totalHttpIn;
		public double totalHttpOut;
		public double totalFtpIn;
		public double totalFtpOut;
		/// <summary>All four (the unit of the bandwidth quota).</summary>
		public double totalUsage;
		/// <summary>Hours between two samples of the web and the FTP server (W3SVC/MSFTPSVCBWidthCollectInterval).</summary>
		public int timeIntervalW3SVC;
		public int timeIntervalMSFTPSVC;
	}
}
