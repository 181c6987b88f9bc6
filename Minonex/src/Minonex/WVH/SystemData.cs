using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>A machine of the panel's own system (provisioning engine, control panel).</summary>
	public class SystemServerKey : Key
	{
		public SystemServerKey() {}
		public SystemServerKey(int id) : base(id) {}
	}

	/// <summary>A system machine: its name, the name it has outside, its type ("PE", "CP") and whether it is on.</summary>
	public class SystemServerData
	{
		public SystemServerKey SystemServerID;
		public string Name;
		public string ExternalName;
		public string Type;
		public bool IsEnabled;
	}

	/// <summary>The system machines a search found; totalCount counts all of them.</summary>
	public class SystemServerList
	{
		public SystemServerData[] list;
		public int totalCount;
	}

	/// <summary>A range of IP addresses the engine hands out.</summary>
	public class ScopeKey : Key
	{
		public ScopeKey() {}
		public ScopeKey(int id) : base(id) {}
	}

	/// <summary>A scope's data; addresses are numbers (as System.Net.IPAddress takes them).</summary>
	public class ScopeData
	{
		public int ID;
		public string Name;
		public string Description;
		public long StartIP;
		public long EndIP;
		public long SubnetMask;
		public int TotalIPAddresses;
		public int IPAddressesUsed;
		public int ReservedIPAddresses;
	}

	public class ScopeInfo
	{
		public ScopeData scope;

		public ScopeInfo() {}
		public ScopeInfo(ScopeData scope) { this.scope = scope; }
	}

	/// <summary>The totals of all scopes (GetScopeSummary): scopes, their addresses and how these are used.</summary>
	public class ScopeSummary
	{
		public int ScopeCount;
		public int TotalIPs;
		public int Assigned;
		public int UnAssigned;
		public int Reserved;
	}

	/// <summary>The scopes a search found; totalCount counts all of them.</summary>
	public class ScopeInfoList
	{
		public ScopeInfo[] list;
		public int totalCount;
	}
}

namespace Minonex.WVH
{
	/// <summary>An address of a scope: the address and its subnet mask (as numbers, like a scope's), its state (free, in use, reserved) and what it is for.</summary>
	public class IPAddressData
	{
		public long IPAddress;
		public long SubnetMask;
		public string Status;
		public string Description;
	}

	/// <summary>The addresses of a scope a search found; totalCount counts all of them.</summary>
	public class IPAddressDataCollection
	{
		public IPAddressData[] items;
		public int totalCount;
	}
}

namespace Minonex.WVH
{
	/// <summary>A capacity with the service it is of and its quotas.</summary>
	public class CapacityDetails
	{
		public Minonex.ResourceManager.CapacityData CapacityData;
		public ServiceInfo Service;
		public Minonex.ResourceManager.QuotaData[] Quotas;
	}
}
