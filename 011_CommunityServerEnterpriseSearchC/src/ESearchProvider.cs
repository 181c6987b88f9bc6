namespace CommunityServer.EnterpriseSearch.Components
{
    using System.Collections.Generic;

    using CommunityServer.Components;
    using CommunityServer.Hubs.Components;

    /// <summary>
    /// Base of the search providers over the enterprise search index.
    /// </summary>
    public abstract class ESearchProvider : SearchProvider
    {
        /// <summary>
        /// Unlicensed, a search finds nothing.
        /// </summary>
        protected bool IsLicensed
        {
            get { return Licensing.IsEnterpriseSearchLicensed; }
        }

        /// <summary>
        /// The hubs whose content anyone may find: the public ones.
        /// </summary>
        protected int[] PublicHubIds()
        {
            List<int> ids = new List<int>();
            PagedSet<Hub> hubs = CommunityServer.Hubs.Components.Hubs.GetHubs(true, true, false);
            if (hubs != null && hubs.Items != null)
            {
                foreach (Hub hub in hubs.Items)
                {
                    if (hub.IsPublic)
                        ids.Add(hub.SectionID);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// The value of the "app" field of an application's content in the index.
        /// </summary>
        public static string GetApp(ApplicationType applicationType)
        {
            return applicationType.ToString().ToLower();
        }
    }
}
