using System.Collections;
using Microsoft.Win32;

namespace Minonex.Lib.Backend
{
	/// <summary>Registry reads the back ends share.</summary>
	public class RegistryManager
	{
		/// <summary>The value as text; null when the key or the value is missing.</summary>
		public static string GetValue(RegistryKey root, string keyPath, string name)
		{
			using (RegistryKey key = root.OpenSubKey(keyPath.TrimEnd('\\')))
			{
				if (key == null)
					return null;
				object value = key.GetValue(name);
				return value == null ? null : value.ToString();
			}
		}
	
		/// <summary>
		/// The values of the key by name, each subkey as a nested table of its own; null when the
		/// key is missing.
		/// </summary>
		public static Hashtable Registry2Hashtable(RegistryKey root, string keyPath)
		{
			using (RegistryKey key = root.OpenSubKey(keyPath, false))
			{
				if (key == null)
					return null;
				Hashtable ht = new Hashtable();
				foreach (string name in key.GetValueNames())
					ht.Add(name, key.GetValue(name));
				foreach (string name in key.GetSubKeyNames())
					ht.Add(name, Registry2Hashtable(key, name));
				return ht;
			}
		}
	}
}
