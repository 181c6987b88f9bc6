/*
 * Serves mailing lists from a two-level cache and manages per-user addresses that map back to a
 * list and a user. GetMailingListsTable is the one loading path, and the other list getters wrap
 * it. It checks the per-request CSContext items, then the site's shared CSCache entry, then the
 * data provider, and can filter active lists under the MailGateway.NumberOfLists limit. Per-user
 * IDs are random base-36 strings stored through the provider. Lookups from an address's local part
 * go through a shared EmailHash cache.
 */
namespace CommunityServer.Mail.Common.Components
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Messaging;
	using CommunityServer.Configuration;
	using CommunityServer.Components;
	using CommunityServer.Components.HttpHandler;
	using Valbeto.Registration;


	public class MailingLists
	{
		public static void UpdateMailingList(MailingList list )
		{
			//this also refreshes mailing list cache
			CSMDataProvider.Instance().CreateUpdateMailingList(list );

			// This flushes both cache levels for this site, so the next read reloads from the
			// provider.
			GetMailingLists(true, true);

		}

		public static MailingList GetMailingList(int sectionID )
		{
			// The table is keyed by email address, so finding a section means scanning every
			// value.
			Hashtable mailingListHash = GetMailingListsTable(true, true, false);
			foreach(MailingList list in mailingListHash.Values)
			{
				if(list.SectionID == sectionID)
				{
					return list;
				}
			}
			return null;
		}


		public static MailingList GetMailingList(string emailAddress )
		{
			return GetMailingList(emailAddress, true);
		}
		/// <summary>
		/// Same as GetMailingList but allows caller to bypass retrieving from database
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <param name="cacheable">if true, caller will receive the cached version</param>
		/// <returns></returns>
		public static MailingList GetMailingList(string emailAddress, bool cacheable)
		{
			// The address is lowercased to match the stored keys; a null address throws here.
			emailAddress = emailAddress.ToLower();
			Hashtable mailingListHash =  GetMailingListsTable(true, cacheable, false);

			MailingList list = mailingListHash[emailAddress] as MailingList;
			if(list != null)
			{
				return list;
			}
			return null;
		}

		public static ArrayList GetMailingLists()
		{
			return GetMailingLists(false, true, false);
		}

		public static ArrayList GetMailingLists(bool cacheable, bool flush)
		{
			return GetMailingLists (false, cacheable, flush);
		}

		public static ArrayList GetMailingLists(bool ignorePermissions, bool cacheable, bool flush)
		{
			ArrayList list = new ArrayList();

			Hashtable mailingListsTable = GetMailingListsTable(ignorePermissions, cacheable, flush);
			foreach(MailingList mailingList in mailingListsTable.Values)
			{
				list.Add(mailingList);
			}
			return list;
		}

		//if ignorePermissions true it will just return all forums/groups
		public static Hashtable GetMailingListsTable(bool ignorePermissions, bool cacheable, bool flush )
		{
			

			//first check local req cache
			string cachekeyInRequest = string.Format("MailingLists-Sitekey-{0}", CSContext.Current.SiteSettings.SettingsID);
			if(flush)
			{
				CSCache.Remove(cachekeyInRequest);
				CSContext.Current.Items[cachekeyInRequest] = null;
			}

			// A table already held for this request is returned whatever ignorePermissions is;
			// only the filtered table is ever stored here.
			Hashtable mailingListHash = CSContext.Current.Items[cachekeyInRequest] as Hashtable;
			if(mailingListHash != null)
			{
				return mailingListHash;
			}

			// Non-cacheable calls drop the shared entry to force a provider query, and the result
			// is not reinserted.
			if(!cacheable)
			{
				CSCache.Remove(cachekeyInRequest);
			}

			//check cache
			mailingListHash = CSCache.Get(cachekeyInRequest) as Hashtable;

			if(mailingListHash == null)
			{
				//we have to get the hash table without merging permissions in because permissions
				//are user-specific and so the results can not be cached if merged.
				mailingListHash = CSMDataProvider.Instance().GetMailingLists( true );
				if(cacheable)
				{
					// The table is cached for 15 minutes under a key that carries the site's
					// SettingsID.
					CSCache.Insert(cachekeyInRequest, mailingListHash, 15 * CSCache.MinuteFactor);
				}
			}

			//if you want permissions ignored, 
			if(ignorePermissions)
			{
				return mailingListHash;
			}

			Hashtable mailingListHashWithUserPermissions = new Hashtable();
			int counter = 0;
			// Only active lists are kept, and counter counts active mailing lists. Once counter
			// exceeds MailGateway.NumberOfLists, the loop logs a warning and stops. With a limit
			// of 2, the third active mailing list and every entry after it in enumeration order
			// are left out. A duplicate email address makes Add throw.
			foreach(MailingList a in mailingListHash.Values)
			{
				if(a.IsActive)
				{
					if(a.IsMailingList)
					{
						counter++;
					}
					//check licensing
					if(counter > MailGateway.NumberOfLists)
					{
						EventLogs.Warn("You hve exceeded your license restrictions for number of mailing lists. Please login to our control panel http://portal.example/Login.aspx?product=CSHOSTING, and upgrade accounts.", "Mailing list license", 1);
						break;
					}
					else
					{
						mailingListHashWithUserPermissions.Add(a.EmailAddress, a);
					}
				}
			}
			


			CSContext.Current.Items[cachekeyInRequest] = mailingListHashWithUserPermissions;

			return mailingListHashWithUserPermissions;
		}

		public static string GetListUserEmailID(MailingList list, CommunityServer.Components.User user)
		{
			long val = CSMDataProvider.Instance().GetListUserEmailID(list.SectionID, user.UserID);

			// A negative value means no ID is stored for this list and user, so one is made and
			// saved.
			if(val < 0)
			{
				System.Security.Cryptography.RNGCryptoServiceProvider rand = new System.Security.Cryptography.RNGCryptoServiceProvider();
				byte[] randomBytes = new byte[8];
				rand.GetBytes(randomBytes);

				System.Text.StringBuilder b = new System.Text.StringBuilder(8);
				for(int i = 0; i < 8; i++)
				{
					// Each random byte becomes one base-36 character: remainders 0-9 map to ASCII
					// '0'-'9' and 10-35 map to 'a'-'z'. For example, byte 200 gives 200 % 36 = 20,
					// and 87 + 20 = 107, which is 'k'.
					int randTemp = randomBytes[i] % 36;
					randTemp = (randTemp < 10) ? 48 + randTemp : 87 + randTemp;
					b.Append(Convert.ToChar(randTemp));
				}

				val = Base36.Base36ToNumber(b.ToString());

				CSMDataProvider.Instance().UpdateListUserEmailID(val, list.SectionID, user.UserID);
			}

			// The result is lowercase base-36 text; the lookup methods parse the local part back
			// with Base36ToNumber.
			return Base36.NumberToBase36(val).ToLower();
		}

		public static void FindListUserEmailID(string emailAddress, ref MailingList list, ref CommunityServer.Components.User user)
		{
			// The ID is the text before '@'; with no '@', Substring throws
			// ArgumentOutOfRangeException.
			string address = emailAddress.Substring(0, emailAddress.IndexOf("@"));
			long val = Base36.Base36ToNumber(address);

			EmailHash hash = CSMDataProvider.Instance().FindListUserEmailID(val);
			if(hash != null)
			{
				list = GetMailingList(hash.SectionID);
				user = CommunityServer.Components.Users.GetUser(hash.UserID, false);
			}
			else
			{
				list = null;
				user = null;
			}
		}

		public static bool IsValidEmailID(string emailAddress)
		{
			string address = emailAddress.Substring(0, emailAddress.IndexOf("@"));
			long val = Base36.Base36ToNumber(address);

			EmailHash hash = GetEmailHash(val);
			return (hash != null);
		}

		public static int GetUserEmailIDSettingsID(string emailAddress)
		{
			try
			{
				string address = emailAddress.Substring(0, emailAddress.IndexOf("@"));
				long val = Base36.Base36ToNumber(address);

				EmailHash hash = GetEmailHash(val);
				if(hash != null)
				{
					return hash.SettingsID;
				}
				return -1;
			}
			catch
			{
				// Any parse or lookup failure reads as -1, the same as an unknown ID.
				return -1;
			}
		}


		internal static EmailHash GetEmailHash(long num)
		{
			// One cache key is shared by all sites, and only found entries are added, so unknown
			// numbers query the provider on every call.
			Hashtable hash = CSCache.Get("CSM-EmailHash-Cache") as Hashtable;
			if(hash == null)
			{
				hash = new Hashtable();
				CSCache.Max("CSM-EmailHash-Cache", hash);
			}

			if(hash.Contains(num))
			{
				return hash[num] as EmailHash;
			}

			EmailHash hashitem = CSMDataProvider.Instance().FindListUserEmailID(num);
			if(hashitem != null)
			{
				hash.Add(num, hashitem);
			}
			return hashitem;
		}
	}

	/// <summary>
	/// Every field stays -1 until the provider fills it.
	/// </summary>
	public class EmailHash
	{
		public long EmailID = -1;
		public int SectionID = -1;
		public int UserID = -1;
		public int SettingsID = -1;
	}
}
