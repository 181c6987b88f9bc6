/*
 * Registers the MSSQL service with the plugin host as a component that adds nothing beyond its
 * base class.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.MSSQL.backend
{
	/// <summary>
	/// Summary description for MSSQLServiceComponent.
	/// </summary>
	public class MSSQLServiceComponent : ServiceComponent
	{
		public MSSQLServiceComponent(ServiceComponentData data, IService service)
			:base(data)
		{
		}
	
	}
}
