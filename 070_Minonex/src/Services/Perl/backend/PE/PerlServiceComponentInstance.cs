using Minonex;
// using Minonex.InterAppComm; (nothing of it is used here)
// using Minonex.Common.ChannelFactory; (nothing of it is used here)
// using Minonex.SysLib.Net.Dns; (nothing of it is used here)
// using Minonex.Utils; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.Backend; (nothing of it is used here)
// using Minonex.EventLog; (nothing of it is used here)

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
