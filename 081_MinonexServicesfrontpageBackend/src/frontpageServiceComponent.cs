/*
 * Declares the frontpage backend service component; its constructor passes only the data to the
 * base class and ignores the service argument.
 */
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.Services.FrontPage;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.frontpage.Backend
{
	class frontpageServiceComponent : WVH.ServiceBackendPlugin.ServiceComponent 
	{
		public frontpageServiceComponent(WVH.ServiceComponentData data, IService service) : base(data)
		{ }			
	}
}
