using Minonex;
using Minonex.InterAppComm;
using Minonex.Common.ChannelFactory;
using Minonex.SysLib.Net.Dns;
using Minonex.Utils;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.EventLog;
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
