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

	/// <summary>One hit of the panel's global search (GetSearchDataList): a server, site or reseller.</summary>
	public class SearchData
	{
		public string ID;
		/// <summary>"server", "site" or "reseller".</summary>
		public string Type;
		public string Name;
		public string ShortName;
		public string Description;
	}

	/// <summary>What the global search found: one page of hits, TotalCount counts all of them.</summary>
	public class SearchDataList
	{
		public SearchData[] SearchResults = new SearchData[0];
		public int TotalCount;
	}

	/// <summary>The reports the engine writes as comma separated text (GetCSVReport).</summary>
	public enum ReportType
	{
		OrganizationCSVReport
	}
}
