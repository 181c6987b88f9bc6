/*
 * Manages contact requests for hubs. Each operation loads the hub first and gives up, returning
 * null or doing nothing, when the hub does not exist. It then runs an Administer permission check
 * for the current user before calling the hub data provider. Adding a request first cleans its
 * text fields of HTML, and the query overload picks one of the listing methods by its filter type.
 */
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components {
    /// <summary>
    /// Provides methods for managing hub contact requests.
    /// </summary>
    public class HubContactRequests
    {
        public static void Delete(int id, int hubId)
        {
            Hub hub = Hubs.GetHub(hubId);
            CSContext csContext = CSContext.Current;

            // An unknown hub deletes nothing and returns without error.
            if (hub == null)
                return;

            // The permission check runs before the delete, so whatever AccessCheck does for a
            // non-administrator happens before any data changes.
            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            HubDataProvider.Instance().DeleteHubContactRequest(id, hubId);
        }

        public static HubContactRequest Add(HubContactRequest contactRequest)
        {
            Hub hub = Hubs.GetHub(contactRequest.HubId);
            CSContext csContext = CSContext.Current;

            if (hub == null)
                return null;

            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            //Clean
            contactRequest.Body = HtmlScrubber.Clean(contactRequest.Body, false, true);
            // Subject, name and email address are cleaned with the same options as the body before
            // anything is stored.
            contactRequest.Subject = HtmlScrubber.Clean(contactRequest.Subject, false, true);
            contactRequest.Name = HtmlScrubber.Clean(contactRequest.Name, false, true);
            contactRequest.EmailAddress = HtmlScrubber.Clean(contactRequest.EmailAddress, false, true);

            // The value returned by the provider becomes the request's Id, and the same object is
            // returned to the caller.
            contactRequest.Id = HubDataProvider.Instance().AddHubContactRequest(contactRequest);

            return contactRequest;
        }

        public static void ApproveHubContactRequest(int id, int hubId)
        {
            Hub hub = Hubs.GetHub(hubId);
            CSContext csContext = CSContext.Current;

            if (hub == null)
                return;

            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            HubDataProvider.Instance().ApproveHubContactRequest(id, hubId);
        }

        public static HubContactRequest GetHubContactRequest(int id)
        {
            // The request is fetched before any permission check, because the hub to check comes
            // from its HubId.
            HubContactRequest contactRequest = HubDataProvider.Instance().GetHubContactRequest(id);
            Hub hub = Hubs.GetHub(contactRequest.HubId);
            CSContext csContext = CSContext.Current;

            if (hub == null)
                return null;

            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            return contactRequest;
        }

        public static PagedSet<HubContactRequest> GetHubContactRequests(int hubId, int pageIndex, int pageSize)
        {
            Hub hub = Hubs.GetHub(hubId);
            CSContext csContext = CSContext.Current;

            // Returns null rather than an empty set when the hub is unknown, so callers must check
            // for it.
            if (hub == null)
                return null;

            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            return HubDataProvider.Instance().GetHubContactRequests(hubId, pageIndex, pageSize);
        }

        public static PagedSet<HubContactRequest> GetHubContactRequests(int hubId, bool isModerated, int pageIndex, int pageSize)
        {
            Hub hub = Hubs.GetHub(hubId);
            CSContext csContext = CSContext.Current;

            if (hub == null)
                return null;

            Permissions.AccessCheck(hub, Permission.Administer, csContext.User);

            return HubDataProvider.Instance().GetHubContactRequests(hubId, isModerated, pageIndex, pageSize);
        }

        public static PagedSet<HubContactRequest> GetHubContactRequests(HubContactRequestQuery query)
        {
            // All lists every request, UnModerated passes isModerated false, and any other filter
            // type falls through to isModerated true.
            if (query.FilterType == HubContactRequestFilterType.All)
            {
                return HubContactRequests.GetHubContactRequests(query.HubId, query.PageIndex, query.PageSize);
            }
            else if (query.FilterType == HubContactRequestFilterType.UnModerated)
            {
                return HubContactRequests.GetHubContactRequests(query.HubId, false, query.PageIndex, query.PageSize);
            }

            return HubContactRequests.GetHubContactRequests(query.HubId, true, query.PageIndex, query.PageSize);
        }

    }
}
