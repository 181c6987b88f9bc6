/*
 * Registers the Power Tools service component instance by returning the shared Power Tools
 * component ID as its plugin ID.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.PowerTools.Frontend.Interfaces
{
	public class PTServiceComponentInstance : ServiceComponentInstance
	{
		public PTServiceComponentInstance()
		{
		}
		public override ServiceComponentID PluginID
		{
			get { return PTConstants.ServiceComponentID; }
		}
	}
}
