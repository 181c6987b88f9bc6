/*
 * Reads and changes the stored banned addresses and networks, caching each list and keeping the
 * combined IPBanning cache entry in step. Each add or delete first removes the matching list entry
 * and the IPBanning entry, then writes through IPBanningDAL, so the next fetch or
 * IPBanning.Instance call reloads from storage.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Web.Caching;

using CommunityServer.Components;


namespace CommunityServer.IPBanning.Components
{
    public class IPBanningData
    {
        private IPBanningData() { }

        public static void AddBannedNetwork(BannedNetwork network)
        {
            CSCache.Remove(IPKeys.GetBannedNetworkKey);
            CSCache.Remove(IPKeys.GetIPBanningKey);
            IPBanningDAL.CreateUpdateDeleteBannedNetwork(network, DataProviderAction.Create);
        }

        public static void DeleteBannedNetwork(BannedNetwork network)
        {
            CSCache.Remove(IPKeys.GetBannedNetworkKey);
            CSCache.Remove(IPKeys.GetIPBanningKey);
            IPBanningDAL.CreateUpdateDeleteBannedNetwork(network, DataProviderAction.Delete);
        }

        public static void AddBannedAddress(BannedAddress ba)
        {
            CSCache.Remove(IPKeys.GetBannedAddressKey);
            CSCache.Remove(IPKeys.GetIPBanningKey);
            IPBanningDAL.CreateUpdateDeleteBannedAddress(ba, DataProviderAction.Create);
        }

        public static void DeleteBannedAddress(BannedAddress ba)
        {
            CSCache.Remove(IPKeys.GetBannedAddressKey);
            CSCache.Remove(IPKeys.GetIPBanningKey);
            IPBanningDAL.CreateUpdateDeleteBannedAddress(ba, DataProviderAction.Delete);
        }

        public static IDictionary FetchBannedNetworks()
        {
            string key = IPKeys.GetBannedNetworkKey;
            IDictionary bannedNetworks = CSCache.Get(key) as IDictionary;
            if (bannedNetworks == null)
            {
                bannedNetworks = IPBanningDAL.FetchBannedNetworks();
                // Cached for CSCache.MinuteFactor at low priority, so it may be evicted early and
                // then reloaded on the next call.
                CSCache.Insert(key, bannedNetworks, CSCache.MinuteFactor, CacheItemPriority.Low);
            }
            return bannedNetworks;
        }

        public static IDictionary FetchBannedAddresses()
        {
            string key = IPKeys.GetBannedAddressKey;
            IDictionary bannedAddresses = CSCache.Get(key) as IDictionary;
            if (bannedAddresses == null)
            {
                bannedAddresses = IPBanningDAL.FetchBannedAddresses();
                CSCache.Insert(key, bannedAddresses, CSCache.MinuteFactor, CacheItemPriority.Low);
            }
            return bannedAddresses;
        }

        public static ArrayList Merge()
        {
            // Addresses and networks are combined into one list and sorted newest first, since
            // DateSorter compares y to x.
            ArrayList bl = new ArrayList(FetchBannedAddresses().Values);
            bl.AddRange(FetchBannedNetworks().Values); 

            bl.Sort(new DateSorter());

            return bl;
        }

        class DateSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                // Both arguments are cast to BannedAddress, so every merged entry, networks
                // included, must be a BannedAddress or derive from one, or the cast fails during
                // the sort.
                return(((BannedAddress) y).Date.CompareTo(((BannedAddress) x).Date));
            }
        }

    }
}
