using System;
using System.Collections;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceProcess;
using System.Threading.Tasks;
using Microsoft.Win32;
using Minonex.WVH;

namespace MinonexBackendLib
{
	/// <summary>
	/// What a service's server offers its plug-ins over .NET Remoting (tcp://server:19638/MinonexServiceBackend).
	/// </summary>
	public interface ServiceBackendInterface
	{
		string GetWebhostingInstallPath();
		void CreateDirectory(string path);
		void CreateDirectories(Hashtable dirs);
		void DeleteDir(string path);
		void DeleteDirectories(Hashtable dirs);
		bool ExistsDir(string path);
		bool ExistsFile(string path);
		void CreateFile(string path, string[] lines);
		void RecursiveDirectoryCopy(string srcdir, string destdir, string[] excludelist);
		void SerializeToFile(string path, object data);
		object DeserializeFromFile(string path);
		void CreateMetaObject(string parentPath, string name, string schemaClass);
		void RemoveMetaObject(string parentPath, string name, string schemaClass);
		void SetProperty(string path, string name, object value);
		object GetProperty(string path, string name);
		ArrayList GetMultiszProperty(string path, string name);
		ArrayList ListMetaObjects(string path, string schemaClass);
		void StartSCMService(string serviceName, int timeout);
		void StopSCMService(string serviceName, int timeout);
		bool GetSCMServiceStatus(string serviceName, int timeout);
		void ExecuteCommand(string command, string args, out int exitcode, out string stdout, out string stderr);
	}

	/// <summary>
	/// The server side of a service's back end: the file system, IIS metabase (ADSI IIS://
	/// paths) and Windows service work its plug-ins ask for. Runs in the plug-in's process in
	/// appliance mode, else on the service's server behind .NET Remoting.
	/// </summary>
	public partial class MinonexServiceBackend : MarshalByRefObject, ServiceBackendInterface
	{
		/// <summary>The panel's install folder (InstallPath of the panel's registry key), ending with a backslash.</summary>
		public string GetWebhostingInstallPath()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY))
			{
				return (string)key.GetValue("InstallPath");
			}
		}

		public void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		/// <summary>Creates each folder of the table (values are the paths).</summary>
		public void CreateDirectories(Hashtable dirs)
		{
			foreach (DictionaryEntry d in dirs)
				Directory.CreateDirectory((string)d.Value);
		}

		/// <summary>Deletes the folder with all it holds; a folder that is not there is left alone.</summary>
		public void DeleteDir(string path)
		{
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}

		public void DeleteDirectories(Hashtable dirs)
		{
			foreach (DictionaryEntry d in dirs)
				DeleteDir((string)d.Value);
		}

		public bool ExistsDir(string path)
		{
			return Directory.Exists(path);
		}

		public bool ExistsFile(string path)
		{
			return File.Exists(path);
		}

		/// <summary>The bytes of all files in the folder tree (0 for a folder that is not there).</summary>
		public long GetDirectoryDiskUsage(string path)
		{
			if (!Directory.Exists(path))
				return 0;
			long total = 0;
			foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				total += new FileInfo(f).Length;
			return total;
		}

		/// <summary>Writes the lines as the file's whole content.</summary>
		public void CreateFile(string path, string[] lines)
		{
			using (StreamWriter sw = new StreamWriter(path, false))
			{
				foreach (string line in lines)
					sw.WriteLine(line);
			}
		}

		/// <summary>
		/// Copies the folder tree into destdir (made when missing), overwriting files; paths on the
		/// exclude list (full paths, any case) and junctions are skipped.
		/// </summary>
		public void RecursiveDirectoryCopy(string srcdir, string destdir, string[] excludelist)
		{
			if (!Directory.Exists(destdir))
				Directory.CreateDirectory(destdir);
			DirectoryInfo di = new DirectoryInfo(srcdir);
			foreach (FileInfo fi in di.GetFiles())
			{
				if (ShouldCopy(fi.FullName, excludelist))
					fi.CopyTo(Path.Combine(destdir, fi.Name), true);
			}
			foreach (DirectoryInfo subDir in di.GetDirectories())
			{
				if (ShouldCopy(subDir.FullName, excludelist))
					RecursiveDirectoryCopy(subDir.FullName, Path.Combine(destdir, subDir.Name), excludelist);
			}
		}

		private static bool ShouldCopy(string path, string[] excludelist)
		{
			if ((File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0)
				return false;
			if (excludelist != null)
			{
				foreach (string filename in excludelist)
				{
					if (string.Compare(path, Path.GetFullPath(filename), true) == 0)
						return false;
				}
			}
			return true;
		}

		/// <summary>Keeps the object (a list or table of a plug-in's export data) in a file.</summary>
		public void SerializeToFile(string path, object data)
		{
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				new BinaryFormatter().Serialize(fs, data);
		}

		/// <summary>Reads back an object SerializeToFile kept.</summary>
		public object DeserializeFromFile(string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				return new BinaryFormatter().Deserialize(fs);
		}

		/// <summary>Adds the metabase object name of the schema class below the parent path.</summary>
		public void CreateMetaObject(string parentPath, string name, string schemaClass)
		{
			using (DirectoryEntry parent = new DirectoryEntry(parentPath))
			using (DirectoryEntry child = parent.Children.Add(name, schemaClass))
			{
				child.CommitChanges();
			}
		}

		public void RemoveMetaObject(string parentPath, string name, string schemaClass)
		{
			using (DirectoryEntry parent = new DirectoryEntry(parentPath))
			using (DirectoryEntry child = parent.Children.Find(name, schemaClass))
			{
				parent.Children.Remove(child);
				parent.CommitChanges();
			}
		}

		public void SetProperty(string path, string name, object value)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				de.Properties[name].Value = value;
				de.CommitChanges();
			}
		}

		/// <summary>The property's value (its first value for a list; null when unset).</summary>
		public object GetProperty(string path, string name)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				PropertyValueCollection values = de.Properties[name];
				return values.Count > 0 ? values[0] : null;
			}
		}

		/// <summary>All values of a list (multi-string) property, e.g. a site's ServerBindings.</summary>
		public ArrayList GetMultiszProperty(string path, string name)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				ArrayList list = new ArrayList();
				foreach (object value in de.Properties[name])
					list.Add(value);
				return list;
			}
		}

		/// <summary>The names of the metabase objects of the schema class right below the path.</summary>
		public ArrayList ListMetaObjects(string path, string schemaClass)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				ArrayList list = new ArrayList();
				foreach (DirectoryEntry child in de.Children)
				{
					if (string.Compare(child.SchemaClassName, schemaClass, true) == 0)
						list.Add(child.Name);
					child.Dispose();
				}
				return list;
			}
		}

		/// <summary>Runs the program without a window, waits for it, and hands back its exit code and both outputs.</summary>
		public void ExecuteCommand(string command, string args, out int exitcode, out string stdout, out string stderr)
		{
			ProcessStartInfo info = new ProcessStartInfo(command, args);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				Task<string> err = p.StandardError.ReadToEndAsync();
				stdout = p.StandardOutput.ReadToEnd();
				stderr = err.Result;
				p.WaitForExit();
				exitcode = p.ExitCode;
			}
		}

		/// <summary>Starts a stopped service or resumes a paused one, waiting up to timeout seconds.</summary>
		public void StartSCMService(string serviceName, int timeout)
		{
			try
			{
				using (ServiceController service = new ServiceController(serviceName))
				{
					if (service.Status == ServiceControllerStatus.Stopped)
						service.Start();
					else if (service.Status == ServiceControllerStatus.Paused)
						service.Continue();
					else
						return;
					service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeout));
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to Start the SCM Service. " + ex.Message);
			}
		}

		/// <summary>Stops a running service, waiting up to timeout seconds.</summary>
		public void StopSCMService(string serviceName, int timeout)
		{
			try
			{
				using (ServiceController service = new ServiceController(serviceName))
				{
					if (service.Status == ServiceControllerStatus.Running)
					{
						service.Stop();
						service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeout));
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to Stop the SCM Service. " + ex.Message);
			}
		}

		/// <summary>Whether the service is running.</summary>
		public bool GetSCMServiceStatus(string serviceName, int timeout)
		{
			using (ServiceController sc = new ServiceController(serviceName))
				return sc.Status == ServiceControllerStatus.Running;
		}
	}
}
