using Minonex;
// using Minonex.InterAppComm; (nothing of it is used here)
// using Minonex.Common.ChannelFactory; (nothing of it is used here)
// using Minonex.SysLib.Net.Dns; (nothing of it is used here)
// using Minonex.Utils; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.EventLog; (nothing of it is used here)
using Minonex.Remoting.Perl;

namespace Minonex.Services.Perl.backend.PE
{
	/// <summary>
	/// Service-level component for Perl; it adds nothing to the base and only passes the component
	/// data through.
	/// </summary>
	public class PerlServiceComponent : ServiceComponent
	{
		public PerlServiceComponent(ServiceComponentData data, IService service) : base(data)
		{
		} 
	}
}
