/*
 * Controls the "MSSQLSERVER" Windows service on the instance's server. Start and Stop go through
 * ServiceManager only in unify mode and otherwise throw an SDPException, while VerifyAccessible
 * reads the service status directly.
 */
namespace Minonex.Services.MSSQL.backend 
{
	using System.ServiceProcess;
    using System;
    using Minonex.Lib.Backend;	
	using Minonex.WVH;
	using Minonex.WVH.ServiceBackendPlugin;

	public class MSSQLServiceComponentInstance : ServiceComponentInstance
	{
		public MSSQLServiceComponentInstance(ServiceComponentInstanceData data) :
			base (data)
		{
		}

		/// <summary>
		/// Starts a service component instance
		/// </summary>
		public override void Start ()
		{
            // Outside unify mode the request is refused with an exception rather than silently
            // ignored.
            if (Constants.UNIFY_MODE)
            {
                ServiceManager.StartSCMService(Data.ServerName, "MSSQLSERVER", 10);
            }
            else
            {
				throw new SDPException(
					"",
					"Microsoft SQL Server 2005 cannot be enabled or disabled");
            }
		}

		/// <summary>
		/// Stop a service component instance
		/// </summary>
		public override void Stop ()
		{
			if (Constants.UNIFY_MODE)
			{
				ServiceManager.StopSCMService(Data.ServerName, "MSSQLSERVER", 10);
			}
			else
			{
				throw new SDPException(
					"",
					"Microsoft SQL Server 2005 cannot be disabled or enabled");
			}
		}

		/// <summary>
		/// Verify the service component is done enabling and is running
		/// </summary>
		public override void VerifyAccessible ()
		{
            // Only the status at this moment counts, so a service still starting or stopping fails
            // the check.
            ServiceController ctl = new ServiceController("MSSQLSERVER", Data.ServerName);
            if (ctl.Status != ServiceControllerStatus.Running)
            {
                throw new Exception("Microsoft SQL Server 2005 service is not running");
            }
		}
	}
}
