using System;
using Microsoft.Win32;

namespace Minonex.RemoteService
{
	/// <summary>
	/// What a server's remote service offers the plug-ins besides the service back ends, in-process
	/// or over .NET Remoting (tcp://server:19638/Utilities).
	/// </summary>
	public interface RemoteUtilitiesInterface
	{
		string GetHKLMRegistryKey(string keyName, string valueName);
		void UpdateHKLMRegistryKey(string keyName, string valueName, string value);
	}

	/// <summary>Reads and writes the server's HKEY_LOCAL_MACHINE values (e.g. the bandwidth sampling interval).</summary>
	public class Utilities : MarshalByRefObject, RemoteUtilitiesInterface
	{
		/// <summary>The value under HKLM\keyName as a string; the key must exist, an unset value gives null.</summary>
		public string GetHKLMRegistryKey(string keyName, string valueName)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
			{
				if (key == null)
					throw new ArgumentException("No registry key HKLM\\" + keyName);
				object value = key.GetValue(valueName);
				return value == null ? null : value.ToString();
			}
		}

		/// <summary>Writes the value as a string under HKLM\keyName, making the key when missing.</summary>
		public void UpdateHKLMRegistryKey(string keyName, string valueName, string value)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
				key.SetValue(valueName, value);
		}
	}
}
