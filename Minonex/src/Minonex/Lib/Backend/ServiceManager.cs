using System;
using System.ServiceProcess;

namespace Minonex.Lib.Backend
{
	/// <summary>Windows services of the service's server, started and stopped for the back ends.</summary>
	public class ServiceManager
	{
		/// <summary>Starts the service on the server unless it runs, waiting up to timeout seconds.</summary>
		public static void StartSCMService(string server, string serviceName, int timeout)
		{
			using (ServiceController sc = new ServiceController(serviceName, server))
			{
				if (sc.Status == ServiceControllerStatus.Running)
					return;
				if (sc.Status == ServiceControllerStatus.Paused)
					sc.Continue();
				else
					sc.Start();
				sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeout));
			}
		}

		/// <summary>Stops the service on the server if it runs, waiting up to timeout seconds.</summary>
		public static void StopSCMService(string server, string serviceName, int timeout)
		{
			using (ServiceController sc = new ServiceController(serviceName, server))
			{
				if (sc.Status == ServiceControllerStatus.Stopped)
					return;
				sc.Stop();
				sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeout));
			}
		}
	}
}
