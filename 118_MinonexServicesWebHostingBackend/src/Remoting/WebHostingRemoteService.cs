using System;
using System.Collections;
using System.IO;
using System.Management;
using Microsoft.Win32;
using DiskQuotaTypeLibrary;
using MinonexBackendLib;
using Minonex.Services.WebHosting;

namespace Minonex.Remoting.WebHosting
{
	/// <summary>
	/// The server side of the WebHosting service: a site's folder tree (Domains\&lt;site&gt; with ROOT, Config and
	/// ROOT\Users), its users' home folders, the site administrator's disk quota, the site's own IP address on
	/// the server's network adapter, the appliance's name-based IP list, disk and bandwidth usage.
	/// </summary>
	public class WebHostingRemoteService : MarshalByRefObject, WebHostingInterface
	{
		private MinonexServiceBackend m_eblib;

		public WebHostingRemoteService()
		{
			m_eblib = new MinonexServiceBackend();
		}

		#region Site
		/// <summary>
		/// Makes the site's folders and its Config\orgadminname (read by the file manager), gives the site
		/// administrator the disk quota (MB, -1 for none), binds an IP-based site's address and sets the
		/// site's permissions. A failing step undoes the ones before it.
		/// </summary>
		public void ProvisionWebHosting(ref Hashtable ht)
		{
			bool ipbased = (bool)ht["isipbased"];
			string ip = (string)ht["ip"];
			string homedir = (string)ht["homedir"];
			string domainfstpath = (string)ht["domainfstpath"];
			string configdir = (string)ht["configdir"];
			string adminname = (string)ht["adminname"];
			// A folder that was there before is left in place when a step fails.
			bool created = !m_eblib.ExistsDir(domainfstpath);

			Hashtable fslist = new Hashtable();
			fslist.Add("domain", domainfstpath);
			fslist.Add("root", homedir);
			fslist.Add("config", configdir);
			fslist.Add("users", (string)ht["userdir"]);
			try
			{
				m_eblib.CreateDirectories(fslist);
				m_eblib.CreateFile(configdir + @"\orgadminname", new string[] { adminname });
			}
			catch
			{
				if (created)
					m_eblib.DeleteDir(domainfstpath);
				throw new Exception("Unable to create file system");
			}

			try
			{
				SetDiskQuota(homedir, adminname, Convert.ToInt32(ht["diskquota"]));
			}
			catch
			{
				if (created)
					m_eblib.DeleteDir(domainfstpath);
				throw new Exception("Unable to set the disk quota for " + adminname);
			}

			try
			{
				if (ipbased)
					ChangeServerIPAddress(ip, (string)ht["netmask"], false);
			}
			catch (Exception e)
			{
				RemoveDiskQuota(homedir, adminname);
				if (created)
					m_eblib.DeleteDir(domainfstpath);
				throw new Exception(String.Format("Unable to add the IP address {0} to the server. Error : {1}", ip, e.Message));
			}

			try
			{
				SetSitePermissions(homedir, (string)ht["siteshortname"], adminname, null);
			}
			catch
			{
				if (ipbased)
					ChangeServerIPAddress(ip, null, true);
				RemoveDiskQuota(homedir, adminname);
				if (created)
					m_eblib.DeleteDir(domainfstpath);
				throw new Exception("Unable to set permissions on file system");
			}
		}

		/// <summary>Unbinds an IP-based site's address, takes back the administrator's quota and deletes the site's folders ("homedir" is Domains\&lt;site&gt;).</summary>
		public void DestroyWebHosting(ref Hashtable ht)
		{
			string homedir = (string)ht["homedir"];
			try
			{
				if ((bool)ht["isipbased"])
					ChangeServerIPAddress((string)ht["ip"], null, true);
				RemoveDiskQuota(homedir, (string)ht["adminname"]);
				m_eblib.DeleteDir(homedir);
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		/// <summary>Copies the site's ROOT into the backup folder, leaving out the listed folders (other services keep those).</summary>
		public void ExportWebHosting(string homedir, string destdir, string[] excludelist)
		{
			m_eblib.RecursiveDirectoryCopy(homedir, destdir, excludelist);
		}

		public void ImportWebHosting(string srcdir, string homedir)
		{
			m_eblib.RecursiveDirectoryCopy(srcdir, homedir, null);
		}

		/// <summary>
		/// Full control for the machine's administrators, the system, the site's Admins@&lt;site&gt; group and
		/// the site administrator on the whole ROOT, leaving the excluded folders (IIS's _vti_*) as they are.
		/// </summary>
		public void SetSitePermissions(string homedir, string siteshortname, string adminname, string[] exclude)
		{
			FSPermissions permissionlib = new FSPermissions();
			if (exclude != null)
				permissionlib.SetFSFilter(exclude);
			InheritanceFlags inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
			PermissionsInfo[] pr = new PermissionsInfo[4];
			pr[0] = new PermissionsInfo("Administrators", AccessMask.FULLCONTROL, inherit, false);
			pr[1] = new PermissionsInfo("SYSTEM", AccessMask.FULLCONTROL, inherit, false);
			pr[2] = new PermissionsInfo("Admins@" + siteshortname, AccessMask.FULLCONTROL, inherit, false);
			pr[3] = new PermissionsInfo(adminname, AccessMask.FULLCONTROL, inherit, false);
			permissionlib.AddFSPermissions(homedir, true, pr);
		}
		#endregion

		#region Users
		/// <summary>Makes the user's home folder (ROOT\Users\&lt;user&gt;) and gives the user full control of it.</summary>
		public void ProvisionWebHostingUser(ref Hashtable ht)
		{
			string userhomedir = (string)ht["userhomedir"];
			// The administrator's entry under Users may be there already (the FTP site's link to its home).
			bool created = !m_eblib.ExistsDir(userhomedir);
			try
			{
				m_eblib.CreateDirectory(userhomedir);
			}
			catch
			{
				throw new Exception("Unable to create the user's home directory");
			}
			try
			{
				SetUserPermissions(userhomedir, (string)ht["username"]);
			}
			catch
			{
				if (created)
					m_eblib.DeleteDir(userhomedir);
				throw new Exception("Unable to set permissions on the user's home directory");
			}
		}

		public void DestroyWebHostingUser(ref Hashtable ht)
		{
			m_eblib.DeleteDir((string)ht["userhomedir"]);
		}

		public void ExportWebHostingUser(string userhomedir, string destdir)
		{
			m_eblib.RecursiveDirectoryCopy(userhomedir, destdir, null);
		}

		public void ImportWebHostingUser(string srcdir, string userhomedir)
		{
			m_eblib.RecursiveDirectoryCopy(srcdir, userhomedir, null);
		}

		public void SetUserPermissions(string userhomedir, string username)
		{
			PermissionsInfo[] pr = new PermissionsInfo[1];
			pr[0] = new PermissionsInfo(username, AccessMask.FULLCONTROL, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, false);
			new FSPermissions().AddFSPermissions(userhomedir, true, pr);
		}
		#endregion

		#region Usage
		/// <summary>The size of the folder tree in MB (the unit of the disk quotas).</summary>
		public double GetDiskUsage(string path)
		{
			return m_eblib.GetDirectoryDiskUsage(path) / (1024.0 * 1024.0);
		}

		/// <summary>All the traffic the site's web and FTP logs hold.</summary>
		public BandWidth GetBandwidthUsage(string siteName)
		{
			return GetBandwidthUsage(DateTime.MinValue, DateTime.MaxValue, siteName);
		}

		/// <summary>
		/// The site's traffic between start and end, summed from the W3C extended logs IIS writes below the
		/// site's ROOT\LogFiles (W3SVC&lt;n&gt; for the web site, MSFTPSVC&lt;n&gt; for the FTP site): cs-bytes in,
		/// sc-bytes out.
		/// </summary>
		public BandWidth GetBandwidthUsage(DateTime start, DateTime end, string siteName)
		{
			long[] bytes = new long[4];
			string logdir = GetWvhDataPath().Trim(@"\".ToCharArray()) + @"\Domains\" + siteName + @"\ROOT\LogFiles";
			if (Directory.Exists(logdir))
			{
				foreach (string dir in Directory.GetDirectories(logdir, "W3SVC*"))
					SumLogTraffic(dir, start, end, ref bytes[0], ref bytes[1]);
				foreach (string dir in Directory.GetDirectories(logdir, "MSFTPSVC*"))
					SumLogTraffic(dir, start, end, ref bytes[2], ref bytes[3]);
			}
			const double GB = 1024.0 * 1024.0 * 1024.0;
			BandWidth bw = new BandWidth();
			bw.totalHttpIn = bytes[0] / GB;
			bw.totalHttpOut = bytes[1] / GB;
			bw.totalFtpIn = bytes[2] / GB;
			bw.totalFtpOut = bytes[3] / GB;
			bw.totalUsage = bw.totalHttpIn + bw.totalHttpOut + bw.totalFtpIn + bw.totalFtpOut;
			bw.timeIntervalW3SVC = GetSamplingInterval("W3SVCBWidthCollectInterval");
			bw.timeIntervalMSFTPSVC = GetSamplingInterval("MSFTPSVCBWidthCollectInterval");
			return bw;
		}

		/// <summary>Adds up the bytes of the log lines (date and time in the logs' columns) from start to end.</summary>
		private static void SumLogTraffic(string dir, DateTime start, DateTime end, ref long bytesin, ref long bytesout)
		{
			foreach (string file in Directory.GetFiles(dir, "*.log"))
			{
				int date = -1, time = -1, csbytes = -1, scbytes = -1;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] fields = line.Split(' ');
					if (line.StartsWith("#Fields:"))
					{
						// Columns follow the "#Fields:" token; the directive may change within a file.
						date = Array.IndexOf(fields, "date") - 1;
						time = Array.IndexOf(fields, "time") - 1;
						csbytes = Array.IndexOf(fields, "cs-bytes") - 1;
						scbytes = Array.IndexOf(fields, "sc-bytes") - 1;
						continue;
					}
					if (line.StartsWith("#") || date < 0 || time < 0 || fields.Length <= Math.Max(date, time))
						continue;
					DateTime at = DateTime.Parse(fields[date] + " " + fields[time], System.Globalization.CultureInfo.InvariantCulture);
					if (at < start || at > end)
						continue;
					if (csbytes >= 0 && csbytes < fields.Length && fields[csbytes] != "-")
						bytesin += long.Parse(fields[csbytes]);
					if (scbytes >= 0 && scbytes < fields.Length && fields[scbytes] != "-")
						bytesout += long.Parse(fields[scbytes]);
				}
			}
		}

		/// <summary>A server's bandwidth sampling interval (hours, kept by the w3svc/FTP plug-ins); 0 when unset.</summary>
		private static int GetSamplingInterval(string valuename)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Minonex.WVH.Constants.SDPKEY + @"\BandWidthMonitoring"))
			{
				return key == null ? 0 : Convert.ToInt32(key.GetValue(valuename, 0));
			}
		}
		#endregion

		#region Server settings
		public string GetServerSubnet()
		{
			return WVHConfig.ServerSubnet;
		}

		/// <summary>The address name-based sites share (the appliance's first name-based IP).</summary>
		public string GetNameBasedIP()
		{
			return WVHConfig.NameBasedIP;
		}

		public string GetServerIPAddress()
		{
			return WVHConfig.ServerIP;
		}

		/// <summary>
		/// Counts a name-based site on (or, with remove, off) the address in the appliance's list
		/// "ip:sites,ip:sites,..."; an address not listed yet is added with one site.
		/// </summary>
		public void UpdateNameBasedIPList(string ip, bool remove)
		{
			ArrayList entries = new ArrayList();
			bool found = false;
			foreach (string entry in WVHConfig.NameBasedIPList.Split(','))
			{
				string[] parts = entry.Split(':');
				if (parts[0] != ip)
				{
					entries.Add(entry);
					continue;
				}
				found = true;
				int count = Convert.ToInt32(parts[1]) + (remove ? -1 : 1);
				entries.Add(ip + ":" + Math.Max(count, 0));
			}
			if (!found && !remove)
				entries.Add(ip + ":1");
			WVHConfig.NameBasedIPList = String.Join(",", (string[])entries.ToArray(typeof(string)));
		}

		/// <summary>The server's names and network settings the site's overview shows.</summary>
		public IDictionary GetServerNetworkSettings()
		{
			Hashtable h = new Hashtable();
			h["ServerHostname"] = WVHConfig.ServerHostname;
			h["ServerDomain"] = WVHConfig.ServerDomain;
			h["PrimaryDNS"] = WVHConfig.PrimaryDNS;
			h["DefaultGateway"] = WVHConfig.DefaultGateway;
			return h;
		}

		/// <summary>The folder that holds the sites' data (Domains\&lt;site&gt;).</summary>
		public string GetWvhDataPath()
		{
			return WVHConfig.SiteDataPath;
		}
		#endregion

		#region Windows host: disk quota, network adapter
		/// <summary>Gives the user the limit (MB; -1 for none) on the volume that holds the path, turning quota tracking on.</summary>
		private void SetDiskQuota(string path, string username, int limitmb)
		{
			DiskQuotaControl quotaControl = new DiskQuotaControlClass();
			quotaControl.Initialize(Path.GetPathRoot(path), true);
			if (quotaControl.QuotaState == QuotaStateConstants.dqStateDisable)
				quotaControl.QuotaState = QuotaStateConstants.dqStateTrack;
			DIDiskQuotaUser quotaUser = quotaControl.AddUser(username);
			quotaUser.QuotaLimit = limitmb == -1 ? -1 : limitmb * 1024.0 * 1024.0;
		}

		/// <summary>Takes the user's entry off the volume; a user without one has nothing to take back.</summary>
		private void RemoveDiskQuota(string path, string username)
		{
			DiskQuotaControl quotaControl = new DiskQuotaControlClass();
			quotaControl.Initialize(Path.GetPathRoot(path), true);
			DIDiskQuotaUser quotaUser;
			try
			{
				quotaUser = quotaControl.FindUser(quotaControl.TranslateLogonNameToSID(username));
			}
			catch
			{
				return;
			}
			quotaControl.DeleteUser(quotaUser);
		}

		/// <summary>
		/// Adds the address (with its mask) to, or removes it from, the static addresses of the network
		/// adapter that holds the server's address (WMI Win32_NetworkAdapterConfiguration.EnableStatic).
		/// </summary>
		private void ChangeServerIPAddress(string ip, string netmask, bool remove)
		{
			ManagementScope scope = new ManagementScope(@"\\Localhost\root\cimv2");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery("select * from Win32_NetworkAdapterConfiguration where IPEnabled=true and DHCPEnabled=false"), null);
			foreach (ManagementObject adapter in searcher.Get())
			{
				ArrayList addrs = new ArrayList((string[])adapter["IPAddress"]);
				ArrayList masks = new ArrayList((string[])adapter["IPSubnet"]);
				if (!addrs.Contains(WVHConfig.ServerIP))
					continue;
				int i = addrs.IndexOf(ip);
				if (remove == (i < 0))
					return;
				if (remove)
				{
					addrs.RemoveAt(i);
					masks.RemoveAt(i);
				}
				else
				{
					addrs.Add(ip);
					masks.Add(netmask);
				}
				ManagementBaseObject args = adapter.GetMethodParameters("EnableStatic");
				args["IPAddress"] = addrs.ToArray(typeof(string));
				args["SubnetMask"] = masks.ToArray(typeof(string));
				uint rc = (uint)adapter.InvokeMethod("EnableStatic", args, null)["ReturnValue"];
				// 1: done, the change takes effect after a restart.
				if (rc > 1)
					throw new Exception("EnableStatic failed: " + rc);
				return;
			}
			throw new Exception("No network adapter holds the server address " + WVHConfig.ServerIP);
		}
		#endregion
	}
}
