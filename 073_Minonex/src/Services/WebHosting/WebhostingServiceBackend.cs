/*
 * Client-side wrapper for reseller bandwidth calls on the WebHosting service backend. Each method
 * packs its arguments into an object array, calls Invoke with the remote method name and casts the
 * reply.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.Logging;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.WebHosting
{
	public class WebhostingServiceBackend : ServiceBackendWrapper 
	{
		public WebHostingConfig Config;

		public WebhostingServiceBackend()
		{
		}

		public EDictionary GetResellerBandwidthUsage(string resellername, System.DateTime from, System.DateTime to)
		{
			// The argument order must match the backend method's parameters: reseller name, start
			// time, end time.
			Object[] methodParams = new Object[ 3 ];
			methodParams[ 0 ] = resellername;
			methodParams[ 1 ] = from;
			methodParams[ 2 ] = to;
			return (EDictionary)Invoke("GetResellerBandwidthUsage", methodParams);
		}

		public Minonex.WVH.HistoricalStatisticItem[] GetResellerHistoricalBandwidthUsage(string resellername, System.DateTime from, System.DateTime to, Minonex.WVH.StatisticInterval si)
		{
			Object[] methodParams = new Object[ 4 ];
			methodParams[ 0 ] = resellername;
			methodParams[ 1 ] = from;
			methodParams[ 2 ] = to;
			methodParams[ 3 ] = si;
			return (Minonex.WVH.HistoricalStatisticItem[])Invoke("GetResellerHistoricalBandwidthUsage", methodParams);
		}
	}
}
