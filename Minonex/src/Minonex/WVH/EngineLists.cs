namespace Minonex.WVH
{
	/// <summary>The sites a search of the engine found (GetSiteDataList).</summary>
	public class SiteDataList
	{
		public SiteData[] sites;
	}

	/// <summary>The resellers a search of the engine found (GetResellerInfoList).</summary>
	public class ResellerInfoList
	{
		public ResellerInfo[] resellers;
	}

	/// <summary>One component of a site's service with its configuration (GetVirtualServiceComponent).</summary>
	public class VirtualServiceComponentInfo
	{
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public ConfigData config;
	}
}
