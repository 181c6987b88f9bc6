using System.Collections;
using Minonex.WVH;

namespace Minonex.CP.services
{
	/// <summary>The services the panel works with.</summary>
	public class ServiceHelper
	{
		/// <summary>The engine's services whose front end is installed in the panel, in the engine's order.</summary>
		public static ServiceInfo[] GetActiveServices()
		{
			ArrayList active = new ArrayList();
			foreach (ServiceInfo service in ConnectionManager.CurrentProvEngine().GetServiceInfoList())
				if (ServiceManager.GetService(service.Service) != null)
					active.Add(service);
			return (ServiceInfo[])active.ToArray(typeof(ServiceInfo));
		}
	}
}
