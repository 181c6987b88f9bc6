/*
 * Reads the extension-to-binary mappings stored under a service's "extension" registry key and
 * normalises every extension to begin with a dot. It returns null for a null or empty service,
 * when the key holds no values, or when any read throws.
 */
using System;
using System.Collections;

namespace Minonex.Services.PHP
{

	public class MyRegistry
	{
		public static Hashtable ReadMappings(string service)
		{
			if ((service == null) || (service == ""))
			{
				return null;
			}

			Hashtable mHT = new Hashtable();

			try
			{
                // A null key (missing subkey) makes GetValueNames throw, which the catch below
                // turns into a null result.
                string reg = Minonex.WVH.Constants.SDPKEY + "\\ServiceComponents\\" + service + "\\extension";
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( reg, false);

				string[] mNames = key.GetValueNames();
				if (mNames.Length == 0)
				{
					mHT = null;
				}
				else
				{
					foreach (string mExt in mNames)
					{
						string value = key.GetValue(mExt).ToString();
                        // Example: a value named "phtml" is stored as ".phtml", while ".php3" is
                        // kept as is; a name given both ways makes Add throw a duplicate-key
                        // error, so the whole result becomes null.
                        if (mExt.StartsWith("."))
                        {
                            mHT.Add(mExt, value);
                        }
                        else
                        {
                            mHT.Add("." + mExt, value);
                        }
					}
				}
			}
			catch (Exception)
			{
				mHT = null;
			}

			return mHT;
		}

	}
}
