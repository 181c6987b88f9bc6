using System;
using System.Collections;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using Minonex.Lib.Backend;

namespace MinonexBackendLib
{
	// Server administration the back ends ask for: local users and groups (ADSI WinNT://), account
	// rights, folder junctions, IIS sites (metabase IIS://localhost/<service>/<index>) and counters.
	public partial class MinonexServiceBackend
	{
		private static DirectoryEntry Machine()
		{
			return new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
		}

		/// <summary>Adds a local user with the password, description and ADSI user flags (UF_...).</summary>
		public void CreateUser(string username, string password, string description, int userFlags)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry user = machine.Children.Add(username, "user"))
			{
				user.Invoke("SetPassword", new object[] { password });
				user.Properties["Description"].Value = description;
				user.Properties["UserFlags"].Value = userFlags;
				user.CommitChanges();
			}
		}

		public void DeleteUser(string username)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry user = machine.Children.Find(username, "user"))
			{
				machine.Children.Remove(user);
			}
		}

		public void CreateGroup(string groupname, string description)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry group = machine.Children.Add(groupname, "group"))
			{
				group.Properties["Description"].Value = description;
				group.CommitChanges();
			}
		}

		public void DeleteGroup(string groupname)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry group = machine.Children.Find(groupname, "group"))
			{
				machine.Children.Remove(group);
			}
		}

		public void AddUserToGroup(string username, string groupname)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry group = machine.Children.Find(groupname, "group"))
			{
				group.Invoke("Add", new object[] { "WinNT://" + Environment.MachineName + "/" + username });
			}
		}

		public void DeleteUserFromGroup(string username, string groupname)
		{
			using (DirectoryEntry machine = Machine())
			using (DirectoryEntry group = machine.Children.Find(groupname, "group"))
			{
				group.Invoke("Remove", new object[] { "WinNT://" + Environment.MachineName + "/" + username });
			}
		}

		/// <summary>
		/// Grants (or takes back) an account right such as SeIncreaseQuotaPrivilege, with the ntrights tool;
		/// gives its exit code (0 when done).
		/// </summary>
		public long SetRight(string username, string right, bool grant)
		{
			int exitcode;
			string stdout, stderr;
			ExecuteCommand("ntrights.exe", "-u \"" + username + "\" " + (grant ? "+r " : "-r ") + right, out exitcode, out stdout, out stderr);
			return exitcode;
		}

		/// <summary>Makes the folder link a junction to target.</summary>
		public void CreateLink(string link, string target)
		{
			FileSystemManager.Linkd(link, target, false);
		}

		/// <summary>Removes the junction link (not what it points to).</summary>
		public void DeleteLink(string link)
		{
			FileSystemManager.Linkd(link, null, true);
		}

		/// <summary>
		/// Whether path is an existing file (isFile) or folder, and, with underRoot, whether it
		/// lies inside root.
		/// </summary>
		public bool IsExistingFSPath(string path, string root, bool isFile, bool underRoot)
		{
			if (isFile ? !File.Exists(path) : !Directory.Exists(path))
				return false;
			if (!underRoot)
				return true;
			string full = Path.GetFullPath(path).TrimEnd('\\') + "\\";
			string top = Path.GetFullPath(root).TrimEnd('\\') + "\\";
			return full.StartsWith(top, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Sets each property of the table on the metabase object.</summary>
		public void SetMetaProperties(string path, Hashtable properties)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				foreach (DictionaryEntry p in properties)
					de.Properties[(string)p.Key].Value = p.Value;
				de.CommitChanges();
			}
		}

		/// <summary>The named properties of the metabase object (each its first value, null when unset).</summary>
		public Hashtable GetMetaProperties(string path, string[] names)
		{
			Hashtable values = new Hashtable();
			foreach (string name in names)
				values[name] = GetProperty(path, name);
			return values;
		}

		/// <summary>Replaces a list (multi-string) property with the values.</summary>
		public void SetMultiszProperty(string path, string name, ArrayList values)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				de.Properties[name].Value = values.ToArray();
				de.CommitChanges();
			}
		}

		/// <summary>Writes the bindings ("ip:port:host") as the site's binding property (ServerBindings, SecureBindings).</summary>
		public void ArrayList2Bindings(string service, int index, ArrayList bindings, string property)
		{
			SetMultiszProperty("IIS://localhost/" + service + "/" + index, property, bindings);
		}

		/// <summary>The lowest site number not yet used by a site of the schema class on the service.</summary>
		public int FindAvailableSiteID(string service, string schemaClass)
		{
			ArrayList used = ListMetaObjects("IIS://localhost/" + service, schemaClass);
			int id = 1;
			while (used.Contains(id.ToString()))
				id++;
			return id;
		}

		/// <summary>The first port from start on that no FTP site is bound to.</summary>
		public int GetUnusedFTPPort(int start)
		{
			ArrayList ports = new ArrayList();
			foreach (string site in ListMetaObjects("IIS://localhost/msftpsvc", "IIsFtpServer"))
			{
				foreach (string binding in GetMultiszProperty("IIS://localhost/msftpsvc/" + site, "ServerBindings"))
				{
					string[] parts = binding.Split(':');
					if (parts.Length > 1 && parts[1] != "")
						ports.Add(Convert.ToInt32(parts[1]));
				}
			}
			int port = start;
			while (ports.Contains(port))
				port++;
			return port;
		}

		/// <summary>Makes the virtual directory at the metabase path an application (its own process pool) named appName.</summary>
		public void CreateApplication(string metabasePath, string appName)
		{
			using (DirectoryEntry vdir = new DirectoryEntry(metabasePath))
			{
				vdir.Invoke("AppCreate", new object[] { true });
				vdir.Properties["AppFriendlyName"].Value = appName;
				vdir.CommitChanges();
			}
		}

		public void StartServiceInstance(string service, int index)
		{
			using (DirectoryEntry site = new DirectoryEntry("IIS://localhost/" + service + "/" + index))
				site.Invoke("Start", new object[0]);
		}

		public void StopServiceInstance(string service, int index)
		{
			using (DirectoryEntry site = new DirectoryEntry("IIS://localhost/" + service + "/" + index))
				site.Invoke("Stop", new object[0]);
		}

		/// <summary>
		/// The IIS log plug-in (LogPluginClsid) of a log format: W3C extended, NCSA common,
		/// Microsoft IIS or ODBC. An unknown format throws when strict, else gives "".
		/// </summary>
		public string GetLogModuleID(string logType, bool strict)
		{
			switch ((logType == null ? "" : logType).ToUpper())
			{
				case "W3C": return "{FF160663-DE82-11CF-BC0A-00AA006111E0}";
				case "NCSA": return "{FF16065F-DE82-11CF-BC0A-00AA006111E0}";
				case "IIS": return "{FF160657-DE82-11CF-BC0A-00AA006111E0}";
				case "ODBC": return "{FF16065B-DE82-11CF-BC0A-00AA006111E0}";
			}
			if (strict)
				throw new ArgumentException("Unknown log type: " + logType);
			return "";
		}

		/// <summary>The raw value of a performance counter of an instance (e.g. a site of "Web Service").</summary>
		public long GetPerformanceCounterValue(string category, string instance, string counter)
		{
			using (PerformanceCounter pc = new PerformanceCounter(category, counter, instance, true))
				return pc.RawValue;
		}

		/// <summary>The bytes the organisation's FTP site sent and received.</summary>
		public long GetFTPStat(string orgName)
		{
			return GetPerformanceCounterValue("FTP Service", orgName, "Total Bytes Sent")
				+ GetPerformanceCounterValue("FTP Service", orgName, "Total Bytes Received");
		}
	}
}
