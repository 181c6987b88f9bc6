/*
 * Service component instance backend wrapper with a public Config field of type MsftpSvcSCIConfig.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MsftpSvcSCIBackend.
	/// </summary>
	public class MsftpSvcSCIBackend : ServiceComponentInstanceBackendWrapper
	{
		public MsftpSvcSCIConfig Config;
	
		public MsftpSvcSCIBackend()
		{
			
		}

	}
}
