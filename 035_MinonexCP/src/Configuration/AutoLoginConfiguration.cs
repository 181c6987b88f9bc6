/*
 * Looks up the auto-login settings for one subkey under the registry's autologin section and
 * returns null whenever the subkey is absent or anything throws.
 */
namespace Minonex.CP.Configuration {
	using System;
	using System.Configuration;
	using System.Collections;
	using Microsoft.Win32;
	using Minonex.Lib.Backend;
	using Minonex.WVH;
	using Minonex.CP;

	public class AutoLoginConfiguration {
		public static IDictionary GetConfig(string subkey) {
			try {
				Hashtable data = new Hashtable();
				RegistryKey collaxaKey = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
				data = RegistryManager.Registry2Hashtable(collaxaKey, "autologin");
				if (data == null)
					return null;

				if (!data.ContainsKey(subkey))
					return null;
				Hashtable config = (Hashtable)data[subkey];
				// Partial entries are rejected, because username, password and language must all
				// be present.
				if (!config.ContainsKey("username") || !config.ContainsKey("password") || !config.ContainsKey("language"))
					return null;
				return config;
			} catch (Exception){
				return null;
			}
		}
	}
}
