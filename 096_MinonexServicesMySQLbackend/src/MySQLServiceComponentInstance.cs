/*
 * Starts, stops and checks the Windows service named "MySql" on the server given in the instance
 * data. Start and Stop delegate to ServiceManager, while VerifyAccessible reads the service status
 * and throws unless it is Running.
 */
namespace Minonex.Services.MySQL.backend
{
	using System;
	using System.ServiceProcess;
	using Minonex.WVH;
	using Minonex.WVH.ServiceBackendPlugin;
    using Minonex.Lib.Backend;


	public class MySQLServiceComponentInstance: ServiceComponentInstance
	{
		public MySQLServiceComponentInstance(ServiceComponentInstanceData data): base(data)
		{
			return;
		}

		public override void Start()
		{
			ServiceManager.StartSCMService(Data.ServerName, "MySql", 10);
		}

		public override void Stop()
		{
			ServiceManager.StopSCMService(Data.ServerName, "MySql", 10);
		}

		public override void VerifyAccessible()
		{
			ServiceController controller = new ServiceController("MySql", Data.ServerName);
            if(controller.Status!=ServiceControllerStatus.Running)
				throw new Exception("MySQL service is not running");
		}
	}
}
