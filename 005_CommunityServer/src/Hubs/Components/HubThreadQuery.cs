using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// Selects, sorts and pages the pages of a hub.
	/// </summary>
	public class HubThreadQuery : ThreadQuery
	{
		public HubPageSortBy SortBy = HubPageSortBy.PostDate;

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Hub; }
		}

		/// <summary>
		/// The base key plus the page sort.
		/// </summary>
		public override string Key(int settingsID, ApplicationType applicationType)
		{
			return base.Key(settingsID, applicationType) + "-SB:" + SortBy;
		}
	}
}
