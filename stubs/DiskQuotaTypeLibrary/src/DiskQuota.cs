// Stands in for the Windows disk quota COM type library (DiskQuotaTypeLibrary interop: DiskQuotaControl,
// DIDiskQuotaUser, QuotaStateConstants). Windows NTFS quotas don't exist here, so a volume's quota state and
// its users' limits are kept in the registry (Mono keeps it in a file store):
//   HKLM\SOFTWARE\DiskQuotaTypeLibrary\<volume, e.g. "C">  value "QuotaState" (int), subkey Users: <sid> = limit (bytes, long)
// The file manager reads the limit of a site's administrator from it; the WebHosting server object sets it.
using System;
using System.IO;
using Microsoft.Win32;

namespace DiskQuotaTypeLibrary
{
	public enum QuotaStateConstants
	{
		dqStateDisable = 0,
		dqStateTrack = 1,
		dqStateEnforce = 2
	}

	/// <summary>A user's quota entry on a volume.</summary>
	public interface DIDiskQuotaUser
	{
		string LogonName { get; }
		double QuotaLimit { get; set; }
	}

	/// <summary>The quota control of one volume.</summary>
	public interface DiskQuotaControl
	{
		void Initialize(string path, bool readWrite);
		QuotaStateConstants QuotaState { get; set; }
		string TranslateLogonNameToSID(string logonName);
		DIDiskQuotaUser FindUser(object logonNameOrSid);
		DIDiskQuotaUser AddUser(string logonName);
		void DeleteUser(DIDiskQuotaUser user);
	}

	public class DiskQuotaControlClass : DiskQuotaControl
	{
		private const string RootKey = @"SOFTWARE\DiskQuotaTypeLibrary";
		private string volume;
		private bool writable;

		public void Initialize(string path, bool readWrite)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentException("No volume given", "path");
			// A volume is named by its drive letter ("C:\" -> "C"), else by its root folder.
			volume = path.Length >= 2 && path[1] == ':' ? path.Substring(0, 1).ToUpperInvariant() : Path.GetPathRoot(Path.GetFullPath(path));
			writable = readWrite;
		}

		private RegistryKey VolumeKey(bool write)
		{
			if (volume == null)
				throw new InvalidOperationException("DiskQuotaControl not initialized");
			string name = RootKey + "\\" + volume.Replace("/", "_").Replace("\\", "_");
			return write ? Registry.LocalMachine.CreateSubKey(name) : Registry.LocalMachine.OpenSubKey(name);
		}

		public QuotaStateConstants QuotaState
		{
			get
			{
				using (RegistryKey key = VolumeKey(false))
				{
					return key == null ? QuotaStateConstants.dqStateDisable : (QuotaStateConstants)Convert.ToInt32(key.GetValue("QuotaState", 0));
				}
			}
			set
			{
				if (!writable)
					throw new UnauthorizedAccessException("DiskQuotaControl opened read-only");
				using (RegistryKey key = VolumeKey(true))
				{
					key.SetValue("QuotaState", (int)value);
				}
			}
		}

		/// <summary>Accounts have no Windows SIDs here: the logon name is the key of its entry.</summary>
		public string TranslateLogonNameToSID(string logonName)
		{
			return logonName;
		}

		public DIDiskQuotaUser FindUser(object logonNameOrSid)
		{
			string name = Convert.ToString(logonNameOrSid);
			using (RegistryKey key = VolumeKey(false))
			using (RegistryKey users = key == null ? null : key.OpenSubKey("Users"))
			{
				object limit = users == null ? null : users.GetValue(name);
				if (limit == null)
					throw new ArgumentException("No quota entry for " + name + " on volume " + volume);
				return new DiskQuotaUser(this, name, Convert.ToDouble(limit));
			}
		}

		/// <summary>The user's entry, made with no limit (-1) when the user has none yet.</summary>
		public DIDiskQuotaUser AddUser(string logonName)
		{
			using (RegistryKey users = WritableUsers())
			{
				if (users.GetValue(logonName) == null)
					users.SetValue(logonName, -1L, RegistryValueKind.QWord);
			}
			return FindUser(logonName);
		}

		public void DeleteUser(DIDiskQuotaUser user)
		{
			using (RegistryKey users = WritableUsers())
			{
				users.DeleteValue(user.LogonName, false);
			}
		}

		private RegistryKey WritableUsers()
		{
			if (!writable)
				throw new UnauthorizedAccessException("DiskQuotaControl opened read-only");
			using (RegistryKey key = VolumeKey(true))
			{
				return key.CreateSubKey("Users");
			}
		}

		private class DiskQuotaUser : DIDiskQuotaUser
		{
			private DiskQuotaControlClass control;
			private string logonName;
			private double limit;

			public DiskQuotaUser(DiskQuotaControlClass control, string logonName, double limit)
			{
				this.control = control;
				this.logonName = logonName;
				this.limit = limit;
			}

			public string LogonName { get { return logonName; } }

			/// <summary>Bytes (-1: no limit); a new limit is kept at once, as the quota control does.</summary>
			public double QuotaLimit
			{
				get { return limit; }
				set
				{
					using (RegistryKey users = control.WritableUsers())
					{
						users.SetValue(logonName, (long)value, RegistryValueKind.QWord);
					}
					limit = value;
				}
			}
		}
	}
}
