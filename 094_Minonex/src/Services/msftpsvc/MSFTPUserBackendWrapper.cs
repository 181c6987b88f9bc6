/*
 * Adds a public Config field of type MSFTPVSCUserConfig to the user backend wrapper and nothing
 * else.
 */
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MSFTPUserBackendWrapper.
	/// </summary>
	public class MSFTPUserBackendWrapper : VirtualServiceComponentUserBackendWrapper
	{
		public MSFTPVSCUserConfig Config;
		public MSFTPUserBackendWrapper()
		{
			
		}
	}
}
