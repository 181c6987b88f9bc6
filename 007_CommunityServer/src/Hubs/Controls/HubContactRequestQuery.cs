/*
 * Control that copies its settings onto a hub contact-request query. ApplyQueryOverrides ignores
 * any other query type. It sets FilterType, page index and page size only when each has been set
 * explicitly, so unset values leave the query as it was.
 */
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class HubContactRequestQuery : CommunityServer.Controls.QueryOverrideBase
	{
		public HubContactRequestFilterType FilterType
		{
			get
			{
				object o = ViewState["FilterType"];

				if (o != null)
				{
					return (HubContactRequestFilterType)o;
				}

				// This default is only what the property reports; ApplyQueryOverrides checks view
				// state directly, so the default is never written to a query.
				return HubContactRequestFilterType.PendingHubMemberAdministratorConfirmation;
			}
			set
			{
				ViewState["FilterType"] = value;
			}
		}

		public override void ApplyQueryOverrides(object query)
		{
			if (query is CommunityServer.Hubs.Components.HubContactRequestQuery)
			{
				CommunityServer.Hubs.Components.HubContactRequestQuery HubContactRequestQuery = (CommunityServer.Hubs.Components.HubContactRequestQuery)query;

				if (ViewState["FilterType"] != null)
				{
					HubContactRequestQuery.FilterType = FilterType;
				}

				if (HasPageIndex)
				{
					HubContactRequestQuery.PageIndex = PageIndex;
				}

				if (HasPageSize)
				{
					HubContactRequestQuery.PageSize = PageSize;
				}
			}
		}

	}
}
