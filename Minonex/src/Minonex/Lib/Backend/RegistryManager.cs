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
	}
}
