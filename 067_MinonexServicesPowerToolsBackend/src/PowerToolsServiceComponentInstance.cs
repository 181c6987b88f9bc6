using Minonex;
// using Minonex.Interfaces; (nothing of it is used here)
// using Minonex.Interfaces.Hosting; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;


using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;

// using Minonex.Services.PowerTools.Remoting; (nothing of it is used here)
// using Minonex.Services.PowerTools.Interface; (nothing of it is used here)

namespace Minonex.Services.PowerTools.Backend
{	
	public class PowerToolsServiceComponentInstance : ServiceComponentInstance
	{
		public PowerToolsServiceComponentInstance( ServiceComponentInstanceData data ) : base( data ) {}

		/// <summary>
		/// Returns its argument unchanged, so the log receives the message ID string itself.
		/// </summary>
		public static string _(string str) { return str; }

		public override void Start()
		{
			ActionLog.Info(_("MSGID_WVH_873765B"));
		}

		public override void Stop()
		{
			ActionLog.Info(_("MSGID_WVH_B67B23E"));
		}
	}
}
