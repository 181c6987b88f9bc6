using System;
using System.Collections;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MinonexBackendLib
{
	/// <summary>File-system rights of an access entry (the Windows FILE_GENERIC_* values and their sums).</summary>
	[Flags]
	public enum AccessMask
	{
		/// <summary>Any rights: with an inherited entry, the entry whatever it grants.</summary>
		Inherited = 0,
		DELETE = 0x10000,
		FILE_GENERIC_READ = 0x120089,
		FILE_GENERIC_WRITE = 0x120116,
		FILE_GENERIC_EXECUTE = 0x1200A0,
		FULLCONTROL = 0x1F01FF,
		Read = FILE_GENERIC_READ,
		READ = Read,
		WRITE = FILE_GENERIC_WRITE,
		Execute = FILE_GENERIC_EXECUTE,
		EXECUTE = Execute,
		READ_WRITE = READ | WRITE,
		READ_EXEC = READ | EXECUTE,
		WRITE_EXEC = WRITE | EXECUTE,
		READ_WRITE_EXEC = READ | WRITE | EXECUTE,
		ReadWriteExecute = READ_WRITE_EXEC
	}

	/// <summary>How an entry of a folder passes on to what the folder holds.</summary>
	[Flags]
	public enum InheritanceFlags
	{
		None = 0,
		ContainerInherit = 1,
		ObjectInherit = 2
	}

	/// <summary>One access entry: who (a user or group name), which rights, how it is inherited.</summary>
	[Serializable]
	public class PermissionsInfo
	{
		public string trusteename;
		public AccessMask accessmask;
		public InheritanceFlags Inheritance;
		/// <summary>The entry comes from the parent folder rather than the folder's own list.</summary>
		public bool IsInherited;
		/// <summary>An entry this library reads and writes (an allow entry); others (deny entries) are only reported.</summary>
		public bool issupported = true;

		/// <summary>All entries of the trustee, whatever they grant.</summary>
		public PermissionsInfo(string trustee) : this(trustee, AccessMask.Inherited, InheritanceFlags.None, false) {}

		public PermissionsInfo(string trustee, AccessMask access) : this(trustee, access, InheritanceFlags.None, false) {}

		public PermissionsInfo(string trustee, AccessMask access, InheritanceFlags inheritance, bool isInherited)
		{
			trusteename = trustee;
			accessmask = access;
			Inheritance = inheritance;
			IsInherited = isInherited;
		}
	}

	/// <summary>
	/// Changes the access lists of folders and files (recursive: the folder's files and
	/// subfolders as well).
	/// </summary>
	public class FSPermissions
	{
		private string[] filter = new string[0];

		/// <summary>Names of subfolders that recursive changes leave as they are (e.g. FrontPage's _vti_* folders).</summary>
		public void SetFSFilter(string[] folderNames)
		{
			filter = folderNames;
		}

		/// <summary>Grants each entry's rights on the path.</summary>
		public void AddFSPermissions(string path, bool recursive, PermissionsInfo[] perms)
		{
			Apply(path, recursive, delegate(FileSystemSecurity acl)
			{
				foreach (PermissionsInfo p in perms)
					if (p.issupported)
						acl.AddAccessRule(Rule(p));
			});
		}

		/// <summary>
		/// Takes away each entry's rights on the path; an entry with no rights (or marked
		/// inherited) takes away all the trustee's entries, inherited ones included (the list then
		/// keeps the others as its own).
		/// </summary>
		public void RemoveFSPermissions(string path, bool recursive, PermissionsInfo[] perms)
		{
			Apply(path, recursive, delegate(FileSystemSecurity acl)
			{
				foreach (PermissionsInfo p in perms)
				{
					if (!p.issupported)
						continue;
					if (p.accessmask == AccessMask.Inherited || p.IsInherited)
					{
						if (p.IsInherited)
							acl.SetAccessRuleProtection(true, true);
						acl.PurgeAccessRules(new NTAccount(p.trusteename));
					}
					else
					{
						acl.RemoveAccessRule(Rule(p));
					}
				}
			});
		}

		/// <summary>Makes each entry the trustee's only rights on the path.</summary>
		public void SetFSPermissions(string path, bool recursive, PermissionsInfo[] perms)
		{
			Apply(path, recursive, delegate(FileSystemSecurity acl)
			{
				foreach (PermissionsInfo p in perms)
					if (p.issupported)
						acl.SetAccessRule(Rule(p));
			});
		}

		/// <summary>The entries of the path's access list (deny entries marked not supported).</summary>
		public PermissionsInfo[] GetFSPermissions(string path)
		{
			FileSystemSecurity acl = Directory.Exists(path) ? (FileSystemSecurity)Directory.GetAccessControl(path) : File.GetAccessControl(path);
			ArrayList list = new ArrayList();
			foreach (FileSystemAccessRule r in acl.GetAccessRules(true, true, typeof(NTAccount)))
			{
				PermissionsInfo p = new PermissionsInfo(r.IdentityReference.Value, (AccessMask)(int)r.FileSystemRights, (InheritanceFlags)(int)r.InheritanceFlags, r.IsInherited);
				p.issupported = r.AccessControlType == AccessControlType.Allow;
				list.Add(p);
			}
			return (PermissionsInfo[])list.ToArray(typeof(PermissionsInfo));
		}

		private delegate void Change(FileSystemSecurity acl);

		private static FileSystemAccessRule Rule(PermissionsInfo p)
		{
			return new FileSystemAccessRule(new NTAccount(p.trusteename), (FileSystemRights)(int)p.accessmask,
				(System.Security.AccessControl.InheritanceFlags)(int)p.Inheritance, PropagationFlags.None, AccessControlType.Allow);
		}

		private void Apply(string path, bool recursive, Change change)
		{
			if (Directory.Exists(path))
			{
				DirectorySecurity acl = Directory.GetAccessControl(path);
				change(acl);
				Directory.SetAccessControl(path, acl);
				if (recursive)
				{
					foreach (string f in Directory.GetFiles(path))
						Apply(f, false, change);
					foreach (string d in Directory.GetDirectories(path))
					{
						if (Array.IndexOf(filter, Path.GetFileName(d)) < 0)
							Apply(d, true, change);
					}
				}
			}
			else
			{
				FileSecurity acl = File.GetAccessControl(path);
				change(acl);
				File.SetAccessControl(path, acl);
			}
		}
	}
}
