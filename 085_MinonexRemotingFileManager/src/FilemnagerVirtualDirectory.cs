/*
 * Finds the folder that backs the FMWeb virtual directory. In appliance mode it builds the path
 * from the InstallPath registry value under Constants.SDPKEY. If that value is absent, it asks IIS
 * site 1's FMWeb entry for its Path. The result is cached in a static field. Outside appliance
 * mode the folder is always SystemDrive\FMWeb.
 */
using System;
using System.IO;
using System.DirectoryServices;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Minonex.WVH;
// using Minonex.Tools; (nothing of that namespace is used here; it belongs to the RegLangPack program, 052)
using System.Security.Permissions;

namespace Minonex.Remoting.FileManager
{
	/// <summary>
	/// Summary description for FilemnagerVirtualDirectory.
	/// </summary>
	public class FilemnagerVirtualDirectory
	{
		private static string installPath;
		/// <summary>
		/// Any failure, whether registry, IIS or cast, is replaced by a plain Exception whose
		/// message id is passed through _.
		/// </summary>
		private static string GetFMWebPath(){
			try{
				RegistryKey sdp = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
				string[] allvalues=sdp.GetValueNames();
				foreach(string s in allvalues){
					if(s=="InstallPath"){
						// The suffix is appended without a separator, so the registry value is
						// expected to end in a backslash, as in "X:\base\" giving
						// "X:\base\cp\admin\...\FMWeb".
						installPath = sdp.GetValue(s).ToString() + @"cp\admin\siteadmin\ServiceComponents\FileManager\FMWeb";
					}
				}
				if(installPath==null){
					DirectoryEntry FMs= new DirectoryEntry(@"IIS://localhost/w3svc/1/ROOT/FMWeb");
					installPath = (string) FMs.Invoke("Get", new object[] {"Path"} );
				}
				return installPath;
			}catch{
				throw new Exception(@_("MSGID_WVH_317CC7EE"));
			}
		}

		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		public static string _(string str) {
			return str;
		}

		public static string InstallPath {
			get{
				// The cache is used only in appliance mode. Otherwise, a SystemDrive of "C:" gives
				// "C:\FMWeb".
				if(Constants.APPLIANCE_MODE)  {
					if(installPath != null) 
						return installPath;
					return GetFMWebPath();
				}
				else{
					string InstallDrive=Environment.GetEnvironmentVariable("SystemDrive");
					InstallDrive += @"\FMWeb";
					return InstallDrive;
				}
			}
		}
				
		public static string VDName {
			get {
				return "FMWeb";
			}
		}
	}
}
