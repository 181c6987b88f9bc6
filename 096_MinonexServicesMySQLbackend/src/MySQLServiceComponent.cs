/*
 * Builds the MySQL service component by handing its data to the ServiceComponent base.
 */
namespace Minonex.Services.MySQL.backend
{
	using Minonex.WVH;
	using Minonex.WVH.ServiceBackendPlugin;

	public class MySQLServiceComponent: ServiceComponent
	{
		public MySQLServiceComponent(ServiceComponentData data, IService service): base(data)
		{
			return;
		}
	}
}
