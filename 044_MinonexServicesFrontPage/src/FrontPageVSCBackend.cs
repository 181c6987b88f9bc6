using Minonex;
using Minonex.Lib.WVH;

using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// Backend wrapper for the FrontPage virtual service component.
	/// </summary>
	public class FrontPageVSCBackend : VirtualServiceComponentBackendWrapper
	{
		public FrontPageVSCConfig Config;
		
		public FrontPageVSCBackend()
		{
		}

		public void CheckFrontPageExtensions()
		{
			// Passes no arguments; the callers treat a thrown exception as meaning the extensions
			// are not available.
			Invoke("CheckFrontPageExtensions", null);
		}
	}
}
