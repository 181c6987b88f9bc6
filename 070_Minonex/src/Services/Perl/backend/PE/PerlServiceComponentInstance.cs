using Minonex;
using Minonex.InterAppComm;
using Minonex.Common.ChannelFactory;
using Minonex.SysLib.Net.Dns;
using Minonex.Utils;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Backend;
using Minonex.EventLog;

namespace Minonex.Services.Perl.backend.PE
{
	/// <summary>
	/// Instance-level component for Perl; it only forwards its data to the base.
	/// </summary>
	public class PerlServiceComponentInstance : ServiceComponentInstance
	{
		public PerlServiceComponentInstance(ServiceComponentInstanceData data) : base(data)
		{
		}
	}
}
