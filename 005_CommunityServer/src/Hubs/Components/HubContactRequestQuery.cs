using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// Selects and pages the contact requests sent to a hub.
	/// </summary>
	public class HubContactRequestQuery
	{
		public int HubId = -1;
		public HubContactRequestFilterType FilterType = HubContactRequestFilterType.All;
		public int PageIndex = 0;
		public int PageSize = 20;
	}
}
