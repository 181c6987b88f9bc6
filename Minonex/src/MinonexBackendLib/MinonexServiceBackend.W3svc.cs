using System;
using System.Collections;
using System.DirectoryServices;
using Microsoft.Win32;
using Minonex.WVH;

namespace MinonexBackendLib
{
	// IIS web server work of the w3svc back end: script maps, bindings, virtual directories, application pools.
	public partial class MinonexServiceBackend
	{
		/// <summary>The server's address for the sites (ServerIP of the panel's registry key).</summary>
		public string GetServerIPAddress()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY))
			{
				return (string)key.GetValue("ServerIP");
			}
		}

		/// <summary>Runs the program and gives its exit code, or -99 when it could not be started.</summary>
		public int Execute(string command, string args)
		{
			int exitcode;
			string stdout, stderr;
			try
			{
				ExecuteCommand(command, args, out exitcode, out stdout, out stderr);
			}
			catch (Exception)
			{
				return -99;
			}
			return exitcode;
		}

		/// <summary>The site's bindings ("ip:port:host") of a binding property (ServerBindings, SecureBindings).</summary>
		public ArrayList Bindings2ArrayList(string service, int index, string property)
		{
			return GetMultiszProperty("IIS://localhost/" + service + "/" + index, property);
		}

		/// <summary>
		/// Maps each extension to the ISAPI handler in the ScriptMaps of the metabase object; isapi is the
		/// rest of a script map entry ("dll,flags,verbs"). An extension mapped before is mapped anew.
		/// </summary>
		public void AddApplicationMappings(string path, string[] extensions, string isapi)
		{
			ArrayList maps = WithoutMappings(GetMultiszProperty(path, "ScriptMaps"), extensions);
			foreach (string ext in extensions)
				maps.Add(ext + "," + isapi);
			SetMultiszProperty(path, "ScriptMaps", maps);
		}

		/// <summary>Takes the extensions out of the ScriptMaps of the metabase object.</summary>
		public void RemoveApplicationMappings(string path, string[] extensions)
		{
			SetMultiszProperty(path, "ScriptMaps", WithoutMappings(GetMultiszProperty(path, "ScriptMaps"), extensions));
		}

		private static ArrayList WithoutMappings(ArrayList maps, string[] extensions)
		{
			ArrayList kept = new ArrayList();
			foreach (string map in maps)
			{
				string ext = map.Split(',')[0];
				if (Array.FindIndex(extensions, e => string.Compare(e, ext, true) == 0) < 0)
					kept.Add(map);
			}
			return kept;
		}

		/// <summary>The names of the objects below the metabase path whose property has the value (e.g. KeyType IIsWebVirtualDir).</summary>
		public ArrayList ListVirtualDir(string path, string property, string value)
		{
			using (DirectoryEntry de = new DirectoryEntry(path))
			{
				ArrayList list = new ArrayList();
				foreach (DirectoryEntry child in de.Children)
				{
					if (string.Compare(Convert.ToString(child.Properties[property].Value), value, true) == 0)
						list.Add(child.Name);
					child.Dispose();
				}
				return list;
			}
		}

		public void StartApplicationPool(string poolname)
		{
			using (DirectoryEntry pool = new DirectoryEntry("IIS://localhost/w3svc/AppPools/" + poolname))
				pool.Invoke("Start", new object[0]);
		}

		public void StopApplicationPool(string poolname)
		{
			using (DirectoryEntry pool = new DirectoryEntry("IIS://localhost/w3svc/AppPools/" + poolname))
				pool.Invoke("Stop", new object[0]);
		}
	}
}
