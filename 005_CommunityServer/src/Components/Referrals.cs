using System;
using System.Collections;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Collects the pages visitors come from. Each visit is queued in memory (one entry per site,
	/// post and referring url, counting hits); ReferralsJob hands the queue to the data provider.
	/// </summary>
	public class Referrals
	{
		private static Hashtable referralList = new Hashtable();

		private Referrals()
		{
		}

		/// <summary>
		/// Queues the referrer of the request for the post of the referral. Requests without a
		/// referrer, from the site itself, or from a referrer that contains one of the filter entries
		/// (separated by commas, spaces or line breaks) are not counted.
		/// </summary>
		public static void AddToQueue(HttpContext context, string referralFilter, Referral referral)
		{
			Uri referrer = context.Request.UrlReferrer;
			if (referrer == null || string.Equals(referrer.Host, context.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
				return;

			string url = referrer.ToString();
			if (!Globals.IsNullorEmpty(referralFilter))
			{
				foreach (string filter in referralFilter.Split(new char[] { ',', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (url.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
						return;
				}
			}

			string key = referral.SettingsID.ToString() + ":" + referral.PostID.ToString() + ":" + url;
			lock (referralList.SyncRoot)
			{
				Referral queued = referralList[key] as Referral;
				if (queued == null)
				{
					referral.Url = url;
					queued = referral;
					referralList.Add(key, queued);
				}
				queued.Hits++;
				queued.LastDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Takes the queued referrals out of the queue.
		/// </summary>
		public static Hashtable ReQueue()
		{
			lock (referralList.SyncRoot)
			{
				Hashtable queued = new Hashtable(referralList);
				referralList.Clear();
				return queued;
			}
		}

		public static void SaveQueue()
		{
			Hashtable queued = ReQueue();
			if (queued.Count > 0)
				CommonDataProvider.Instance().SaveReferralList(queued);
		}

		/// <summary>
		/// The stored referrals that match the set values of the filter (ReferralID, SectionID,
		/// PostID), one page of them.
		/// </summary>
		public static ReferralSet GetReferrals(Referral filter, int pageIndex, int pageSize)
		{
			return CommonDataProvider.Instance().GetReferrals(filter, pageIndex, pageSize);
		}
	}
}
