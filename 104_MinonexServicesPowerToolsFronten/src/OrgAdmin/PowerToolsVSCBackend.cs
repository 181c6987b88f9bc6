/*
 * Typed client for the power tools virtual service component. Each method passes its arguments in
 * an object array to the inherited Invoke under a fixed method name and casts the returned object
 * to the expected type. Install takes a type key, while Edit and Uninstall take an instance key.
 * All three also pass the site information and return nothing.
 */
using System.Collections;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class PowerToolsVSCBackend : VirtualServiceComponentBackendWrapper
	{
		public PowerToolsVSCConfig Config;

		public PowerToolsVSCBackend()
		{
		}

		public PowerToolTypeData GetPowerToolTypeData( PowerToolTypeKey key )
		{
			return (PowerToolTypeData) Invoke("GetPowerToolTypeData", new object[] { key });
		}

		public PowerToolXMLData GetPowerToolXMLData( PowerToolTypeKey key )
		{
			return (PowerToolXMLData) Invoke("GetPowerToolXMLData", new object[] { key });
		}

		public PowerToolData[] GetPowerToolsList( SearchObject search )
		{
			return (PowerToolData[]) Invoke( "GetPowerToolsList", new object[] { search } );
		}

		public PowerToolInstanceData[] GetPowerToolInstanceDataList( SearchObject search )
		{
			return (PowerToolInstanceData[]) Invoke( "GetPowerToolInstanceDataList", new object[] { search } );
		}

		public PowerToolInstanceData GetPowerToolInstanceData( PowerToolInstanceKey key )
		{
			return (PowerToolInstanceData) Invoke( "GetPowerToolInstanceData", new object[] { key } );
		}

		public PowerToolImage GetPowerToolImage( PowerToolTypeKey key )
		{
			return (PowerToolImage) Invoke( "GetPowerToolImage", new object[] { key } );
		}

		public void Install( PowerToolTypeKey key, SiteInfo siteInfo, IDictionary instance_conf )
		{
			Invoke( "Install", new object[] { key, siteInfo, instance_conf } );
		}

		public void Edit( PowerToolInstanceKey ptikey, SiteInfo siteInfo, IDictionary instance_conf )
		{
			Invoke( "Edit", new object[] { ptikey, siteInfo, instance_conf } );
		}

		public void Uninstall( PowerToolInstanceKey key, SiteInfo siteInfo )
		{
			Invoke( "Uninstall", new object[] { key, siteInfo } );
		}

		/// <summary>
		/// Returns the configuration as a dictionary, which the install page loads directly into
		/// its form properties on first load.
		/// </summary>
		public IDictionary GetInstanceConfiguration( PowerToolTypeKey key, SiteInfo siteInfo )
		{
			return (IDictionary) Invoke( "GetInstanceConfiguration", new object[] { key, siteInfo } );
		}
	}
}
