namespace Minonex.WVH
{
	/// <summary>The sites a search of the engine found (GetSiteDataList).</summary>
	public class SiteDataList
	{
		public SiteData[] sites;
		/// <summary>All sites the search matches (sites holds one page of them).</summary>
		public int totalCount;
	}

	/// <summary>The resellers a search of the engine found (GetResellerInfoList).</summary>
	public class ResellerInfoList
	{
		public ResellerInfo[] resellers;
		/// <summary>All resellers the search matches (resellers holds one page of them).</summary>
		public int totalCount;
	}

	/// <summary>One component of a site's service with its configuration (GetVirtualServiceComponent).</summary>
	public class VirtualServiceComponentInfo
	{
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public ConfigData config;
	}
}
