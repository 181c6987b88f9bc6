using System;
using System.Collections;
using System.DirectoryServices;
using Microsoft.Win32;

namespace Minonex.Services.Coldfusion
{
	/// <summary>
	/// What the Coldfusion back end asks of its server object, in process (appliance) or through
	/// .NET Remoting at tcp://server:19638/Coldfusion. The site is named by its IIS ServerComment.
	/// </summary>
	public interface ColdfusionRemotingInterface
	{
		void InstallColdfusion(string siteName);

		void UninstallColdfusion(string siteName);
	}

	/// <summary>
	/// Maps the Coldfusion extensions to the Coldfusion handler in the ScriptMaps of the IIS site
	/// whose ServerComment is the site name. The mappings are the values of the server's
	/// SDPKEY\ServiceComponents\coldfusion\extension key: value name = extension, value = handler.
	/// </summary>
	public class ColdfusionBackendServer : MarshalByRefObject, ColdfusionRemotingInterface
	{
		public void InstallColdfusion(string siteName)
		{
			Hashtable mappings = ReadMappings();
			using (DirectoryEntry root = FindSiteRoot(siteName))
			{
				PropertyValueCollection maps = root.Properties["ScriptMaps"];
				foreach (DictionaryEntry mapping in mappings)
				{
					RemoveMapping(maps, (string)mapping.Key);
					maps.Add(mapping.Key + "," + mapping.Value + ",5,GET,HEAD,POST");
				}
				root.CommitChanges();
			}
		}

		public void UninstallColdfusion(string siteName)
		{
			Hashtable mappings = ReadMappings();
			using (DirectoryEntry root = FindSiteRoot(siteName))
			{
				PropertyValueCollection maps = root.Properties["ScriptMaps"];
				foreach (string extension in mappings.Keys)
					RemoveMapping(maps, extension);
				root.CommitChanges();
			}
		}

		private static void RemoveMapping(PropertyValueCollection maps, string extension)
		{
			for (int i = maps.Count - 1; i >= 0; i--)
				if (String.Compare(maps[i].ToString().Split(',')[0], extension, true) == 0)
					maps.RemoveAt(i);
		}

		/// <summary>The extension mappings; an extension without its dot gets one.</summary>
		private static Hashtable ReadMappings()
		{
			string path = Minonex.WVH.Constants.SDPKEY + @"\ServiceComponents\coldfusion\extension";
			Hashtable mappings = new Hashtable();
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false))
			{
				if (key != null)
					foreach (string name in key.GetValueNames())
						mappings[name.StartsWith(".") ? name : "." + name] = key.GetValue(name).ToString();
			}
			if (mappings.Count == 0)
				throw new Exception("No Coldfusion extension mappings under HKLM\\" + path);
			return mappings;
		}

		/// <summary>The ROOT directory of the IIS web site whose ServerComment is the name.</summary>
		private static DirectoryEntry FindSiteRoot(string serverComment)
		{
			using (DirectoryEntry w3svc = new DirectoryEntry("IIS://localhost/w3svc"))
			{
				foreach (DirectoryEntry site in w3svc.Children)
				{
					if (site.SchemaClassName == "IIsWebServer"
						&& site.Properties["ServerComment"].Count > 0
						&& (string)site.Properties["ServerComment"][0] == serverComment)
						return new DirectoryEntry(site.Path + "/ROOT");
				}
			}
			throw new Exception("No IIS web site named " + serverComment);
		}
	}
}
