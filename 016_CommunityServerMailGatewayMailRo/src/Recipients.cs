/*
 * Maps an email address to the forum whose mailing-list extended attribute holds it, using a
 * Hashtable of address to SectionID cached under 'mailroom:recipients'.
 */
using System;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public class Recipients
	{
		public static Forum CheckRecipient(string address)
		{
			Hashtable recipients = BuildForumAddressesList();

			// The address must equal the stored value exactly, including case.
			if (recipients.Contains(address))
				return Forums.GetForum((int) recipients[address]);

			return null;
		}

		internal static Hashtable BuildForumAddressesList()
		{
			Hashtable cache = CSCache.Get("mailroom:recipients") as Hashtable;

			if (cache == null)
			{
				cache = new Hashtable();
				foreach (Forum forum in Forums.GetForums().Items)
				{
					if (forum.GetExtendedAttribute(MailingList.EXTENDEDATTRIBUTE_MAILINGLIST_ADDRESS) != null)
						cache.Add(forum.GetExtendedAttribute(MailingList.EXTENDEDATTRIBUTE_MAILINGLIST_ADDRESS), forum.SectionID);
				}

				// Kept for CSCache.MinuteFactor * 15; this method does not rebuild it before then.
				CSCache.Insert("mailroom:recipients", cache, CSCache.MinuteFactor * 15);
			}

			return cache;
		}


	}
}
