/*
 * Wraps a service component instance backend: it exposes a Config object and forwards global
 * property reads and writes by invoking named backend methods with the dictionary as the sole
 * argument.
 */
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	public class FrontPageSCIBackend : ServiceComponentInstanceBackendWrapper
	{
		public FrontPageSCIConfig Config; 
		
		public void SetGlobalProperties(EDictionary gProp)
		{
			object[] oNParams = new object[1]; 
			oNParams[0] = gProp; 
			Invoke("SetGlobalProperties", oNParams); 
		}
		
		public void GetGlobalProperties(EDictionary gProp)
		{
			object[] oParams = new object[1]; 
			oParams[0] = gProp; 
			Invoke("GetGlobalProperties", oParams); 
		}
	}
}
