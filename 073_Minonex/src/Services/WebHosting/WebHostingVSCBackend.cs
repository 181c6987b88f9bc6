using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.Logging;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.WebHosting
{
	/// <summary>
	/// Typed wrapper over the backend service component; each method passes its arguments to Invoke
	/// by name and casts the untyped result to the expected type.
	/// </summary>
	public class WebHostingVSCBackend: VirtualServiceBackendWrapper 
	{
		public WebHostingConfig Config;

		#region APIs to get various stats like disk usage, bandwidth usage etc.

		/// <summary>All About Virtual Service Components!</summary>
		/// <remarks>Get list of user and disk usage.</remarks>
		public EDictionary GetUserDiskUsage()
		{
			// Passing null instead of an empty array marks a call with no arguments.
			return (EDictionary)Invoke("GetUserDiskUsage", null);
		}

		/// <summary>All About Virtual Service Components!</summary>
		/// <remarks>Get organization's disk usage.</remarks>
		public EDictionary GetOrganizationDiskUsage()
		{
			return (EDictionary)Invoke("GetOrganizationDiskUsage", null);
		}

		/// <summary>All About Virtual Service Components!</summary>
		/// <remarks>Get organization's bandwidth usage.</remarks>
		/// <param name="from">Start datetime.</param>
		/// <param name="to">End datetime.</param>
		public EDictionary GetOrganizationBandwidthUsage(System.DateTime from, System.DateTime to)
		{
			// Argument order must match the backend method signature, so from comes before to.
			Object[] methodParams = new Object[ 2 ];
			methodParams[ 0 ] = from;
			methodParams[ 1 ] = to;
			return (EDictionary)Invoke("GetOrganizationBandwidthUsage", methodParams);
		}

		/// <summary>
		/// Same range as the bandwidth total, plus the interval that sets the bucket size of each
		/// returned item.
		/// </summary>
		public Minonex.WVH.HistoricalStatisticItem[] GetOrganizationHistoricalBandwidthUsage(System.DateTime from, System.DateTime to, Minonex.WVH.StatisticInterval si)
		{
			Object[] methodParams = new Object[ 3 ];
			methodParams[ 0 ] = from;
			methodParams[ 1 ] = to;
			methodParams[ 2 ] = si;
			return (Minonex.WVH.HistoricalStatisticItem[])Invoke("GetOrganizationHistoricalBandwidthUsage", methodParams);
		}

		/// <summary>All About Virtual Service Components!</summary>
		/// <remarks>Get web hosting summary details.</remarks>
		public EDictionary GetWebHostingDetails()
		{
			return (EDictionary)Invoke("GetWebHostingDetails", null);
		}

		/// <summary>All About Virtual Service Components!</summary>
		/// <remarks>Get ignite data.</remarks>
		public IDictionary[] GetIgniteTypeList()
		{
			// Returns one dictionary per ignite type.
			return (IDictionary[])Invoke("GetIgniteTypeList", null);
		}

		public IDictionary GetIgniteInfo()
		{
			return (IDictionary)Invoke("GetIgniteInfo", null);
		}
		#endregion
	}
}
