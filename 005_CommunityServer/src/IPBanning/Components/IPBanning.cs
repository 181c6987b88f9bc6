/*
 * Answers whether an IP address is banned, using one cached instance built from the stored banned
 * addresses and networks. Single addresses sit in one table, and networks are split by address
 * class A to E, each table keyed by the start address's network bytes read as an int. IsBanned
 * checks the exact-address table first, then looks up the network for the address's class and key
 * and asks it whether the address lies in its range.
 */
using System;
using System.Net;
using System.Collections;

using CommunityServer.Components;

namespace CommunityServer.IPBanning.Components
{
	public class IPBanning
	{
		/// <summary>
		/// Network tables, one per class, keyed by the int form of the start address's network
		/// bytes and holding IPNetwork values.
		/// </summary>
		private Hashtable _bannedClassANetworks;
		private Hashtable _bannedClassBNetworks;
		private Hashtable _bannedClassCNetworks;
		private Hashtable _bannedClassDNetworks;
		private Hashtable _bannedClassENetworks;
		/// <summary>
		/// Exact addresses, used as both key and value; IPAddress compares by value, so an equal
		/// address from another instance still matches.
		/// </summary>
		private Hashtable _bannedAddresses;


		private IPBanning()
		{
			_bannedAddresses = new Hashtable();

			_bannedClassANetworks = new Hashtable();
			_bannedClassBNetworks = new Hashtable();
			_bannedClassCNetworks = new Hashtable();
			_bannedClassDNetworks = new Hashtable();
			_bannedClassENetworks = new Hashtable();
		}

		/// <summary>
		/// Returns the cached instance, or builds one from IPBanningData and caches it;
		/// IPBanningData's add and delete methods remove this entry, so the next call rebuilds it.
		/// A stored address that IPAddress.Parse rejects throws FormatException, and then no
		/// instance is cached.
		/// </summary>
		public static IPBanning Instance()
		{
			string key = IPKeys.GetIPBanningKey;
			IPBanning ib = CSCache.Get(key) as IPBanning;

			if(ib == null)
			{
				ib = new IPBanning();
				
				// add all banned addresses
				IDictionary banned = IPBanningData.FetchBannedAddresses();
				IEnumerator enumerator = banned.Values.GetEnumerator();
				while(enumerator.MoveNext())
				{
					BannedAddress bannedAddress = (BannedAddress)enumerator.Current;
					ib.BanAddress(IPAddress.Parse(bannedAddress.Address));
				}

				//  add all banned networks
				banned = IPBanningData.FetchBannedNetworks();
				enumerator = banned.Values.GetEnumerator();
				while(enumerator.MoveNext())
				{
					BannedNetwork bannedNetwork = (BannedNetwork)enumerator.Current;
					ib.BanNetwork(IPAddress.Parse(bannedNetwork.Address), IPAddress.Parse(bannedNetwork.EndAddress));
				}
                CSCache.Max(key, ib);
			}

			return ib;
		}

		internal void BanAddress(IPAddress address)
		{
			if(!_bannedAddresses.ContainsKey(address))
			{
				_bannedAddresses.Add(address, address);
			}
		}

		internal void BanNetwork(Hashtable networks, IPAddress startAddress, IPAddress endAddress)
		{
			// Only the first network registered for a key is kept; a later range with the same
			// network bytes is ignored.
			int networkint = BitConverter.ToInt32(IPNetwork.GetNetworkBytes(startAddress), 0);

			if(!networks.ContainsKey(networkint))
			{
				networks.Add(networkint, new IPNetwork(startAddress, endAddress));
			}
		}

		internal void BanNetwork(IPAddress startAddress, IPAddress endAddress)
		{
			// which class of address
			switch(IPNetwork.GetNetworkClass(startAddress))
			{
				case NetworkClass.A:
					BanNetwork(_bannedClassANetworks, startAddress, endAddress);
					break;
				case NetworkClass.B:
					BanNetwork(_bannedClassBNetworks, startAddress, endAddress);
					break;
				case NetworkClass.C:
					BanNetwork(_bannedClassCNetworks, startAddress, endAddress);
					break;
				case NetworkClass.D:
					BanNetwork(_bannedClassDNetworks, startAddress, endAddress);
					break;
				case NetworkClass.E:
					BanNetwork(_bannedClassENetworks, startAddress, endAddress);
					break;
				// A start address of none of the listed classes is not stored, so such a range is
				// never matched.
				default:
					break;
			}
		}

		private bool IsBanned(Hashtable networks, IPAddress address)
		{
			// Only the network whose key equals this address's network bytes is checked, so a
			// range is found only for addresses that share its start address's network part.
			int addressint = BitConverter.ToInt32(IPNetwork.GetNetworkBytes(address), 0);
			if(networks.ContainsKey(addressint))
			{
				IPNetwork network = (IPNetwork)networks[addressint];
				return network.IsAddressInNetwork(address);
			}

			return false;
		}

		public bool IsBanned(IPAddress address)
		{
			if(_bannedAddresses.ContainsKey(address))
				return true;

			switch(IPNetwork.GetNetworkClass(address))
			{
				case NetworkClass.A:
					return IsBanned(_bannedClassANetworks, address);
				case NetworkClass.B:
					return IsBanned(_bannedClassBNetworks, address);
				case NetworkClass.C:
					return IsBanned(_bannedClassCNetworks, address);
				case NetworkClass.D:
					return IsBanned(_bannedClassDNetworks, address);
				case NetworkClass.E:
					return IsBanned(_bannedClassENetworks, address);
				default:
					return false;
			}
		}

		/// <summary>
		/// Copies the networks in class order A through E; order within a class follows the
		/// hashtable and is not fixed.
		/// </summary>
		public IPNetwork[] BannedNetworks()
		{
			ArrayList networks = new ArrayList();
			foreach(IPNetwork network in _bannedClassANetworks.Values)
			{
				networks.Add(network);
			}

			foreach(IPNetwork network in _bannedClassBNetworks.Values)
			{
				networks.Add(network);
			}

			foreach(IPNetwork network in _bannedClassCNetworks.Values)
			{
				networks.Add(network);
			}

			foreach(IPNetwork network in _bannedClassDNetworks.Values)
			{
				networks.Add(network);
			}

			foreach(IPNetwork network in _bannedClassENetworks.Values)
			{
				networks.Add(network);
			}

			return (IPNetwork[])networks.ToArray(typeof(IPNetwork));
		}

		public IPAddress[] BannedAddresses()
		{
			ArrayList addresses = new ArrayList();
			foreach(IPAddress address in _bannedAddresses.Values)
			{
				addresses.Add(address);
			}

			return (IPAddress[])addresses.ToArray(typeof(IPAddress));
		}

	}
}
