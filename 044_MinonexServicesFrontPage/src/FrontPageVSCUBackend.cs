/*
 * Backend wrapper exposing a Config; GetFrontPageUser returns that config's user name boxed as an
 * object.
 */
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	public class FrontPageVSCUBackend : VirtualServiceComponentUserBackendWrapper
	{
		public FrontPageVSCUConfig Config; 
		public object GetFrontPageUser()
		{
			return(object) Config.UserName; 
		}
	}
}
