/*
 * Reads an install directory from a local-machine registry value and starts two installer programs
 * under it, one after the other, without waiting for either to finish; any failure ends the run
 * quietly.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace Launch
{
	class Launch
	{
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				
				RegistryKey keyWEBppliance=Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance",false);
				String CPInstallPath=keyWEBppliance.GetValue("CPInstallPath").ToString();
				
				// The stored path is joined directly, so it must end with a backslash.
				String caCmd=CPInstallPath+"bin\\servicecomponents\\w3svc\\DefaultCertInstaller.exe";
				Process caProcess=new Process();
				caProcess.StartInfo.FileName=caCmd;
				caProcess.Start();

				String dnsCmd=CPInstallPath+"bin\\DNSInstaller.exe";
				Process dnsProcess=new Process();
				dnsProcess.StartInfo.FileName=dnsCmd;
				dnsProcess.Start();
				
			}
			catch(Exception e)
			{
				e.Message.ToString();
			}
		}
	}
}
