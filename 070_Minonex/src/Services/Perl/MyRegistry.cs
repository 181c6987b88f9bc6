/*
 * Reads a service's extension-to-handler values from the registry under
 * Constants.SDPKEY\ServiceComponents\{service}\extension into a Hashtable keyed by extension. A
 * null result stands for no usable mappings.
 */
using System;
using System.Collections;
using Microsoft.Win32;

// using Minonex.IFrame; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.Perl
{
	/// <summary>
	/// Summary description for MyRegistry.
	/// </summary>
	public class MyRegistry
	{
		// Read mappings from registry
		public static Hashtable ReadMappings(string service)
		{
			if (service == null || service == "")
				return null;
			Hashtable mappings = new Hashtable();
			try
			{
				string key = Constants.SDPKEY + "\\ServiceComponents\\" + service + "\\extension";
				RegistryKey rkey = Registry.LocalMachine.OpenSubKey(key, false);
				string[] vals = rkey.GetValueNames();
				if (vals.Length == 0)
					mappings = null;
				else
				{
					foreach (string v in vals)
					{
						string path = rkey.GetValue(v).ToString();
						// "pl" and ".pl" both become ".pl"; if both are present, Hashtable.Add
						// throws on the duplicate key and the catch turns the whole result into
						// null.
						if (v.StartsWith("."))
							mappings.Add(v, path);
						else
							mappings.Add("." + v, path);
					}
				}
			}
			catch (System.Exception)
			{
				// A missing key makes OpenSubKey return null, so the next call throws and ends up
				// here.
				mappings = null;
			}
			return mappings;
		}		
	}
}
