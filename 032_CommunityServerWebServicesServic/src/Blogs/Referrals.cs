/*
 * Turns referral records into web-service referrals whose endpoints are built from the current
 * site URL. GetReferral(Referral) does the field mapping and adds a link to the referred post when
 * there is one. The id overload and GetReferrals(Post) first fill a Referral as a filter. They
 * then query Components.Referrals and map what comes back.
 */
namespace CommunityServer.WebServices.Services.Blogs
{
	using System.Web;
	using System.Web.SessionState;
	using System.Xml.XPath;
	using CommunityServer.WebServices;
	using CommunityServer.Components;
	using CommunityServer.Blogs.Components;
	using CommunityServer.Controls;
	using CommunityServer.WebServices.Serialization.Blogs;
	using CommunityServer.WebServices.Serialization.Common;

	public class Referrals
	{
		public static ReferralSerialized GetReferral(CommunityServer.Components.Referral referral)
		{
			Serialization.Common.ServiceUrls urls = new CommunityServer.WebServices.Serialization.Common.ServiceUrls(CSContext.Current.FullSiteUrl);
			ReferralSerialized wsReferral = new ReferralSerialized();
			wsReferral.Id = referral.ReferralID;
			wsReferral.Endpoint = urls.BlogReferralUrl(referral.SectionID, referral.PostID, referral.ReferralID);
			wsReferral.Title = referral.Title;
			wsReferral.Url = referral.Url;
			wsReferral.Hits = referral.Hits;
			wsReferral.LastDate = referral.LastDate;

			// A PostID of zero or less means no post link, and PostInfo is left unassigned.
			if (referral.PostID > 0)
			{
				wsReferral.PostInfo = new PostInfoSerialized();
				wsReferral.PostInfo.Id = referral.PostID;
				wsReferral.PostInfo.Endpoint = urls.BlogPostUrl(referral.SectionID, referral.PostID);
			}
			return wsReferral;
		}

		public static ReferralSerialized GetReferral(int id)
		{
			// The new Referral acts only as a filter; just ReferralID is set before the query.
			CommunityServer.Components.Referral referral = new CommunityServer.Components.Referral();
			referral.ReferralID=id;
			ReferralSet referrals = Components.Referrals.GetReferrals(referral, 1, 1);
			// The loop returns on its first item, so at most one referral is mapped, and an empty
			// set falls through to null.
			foreach (CommunityServer.Components.Referral newReferral in referrals.Referrals)
			{
				return GetReferral(newReferral);
			}
			return null;
		}

		public static ReferralListSerialized GetReferrals(Post csPost)
		{
			CommunityServer.Components.Referral referral = new CommunityServer.Components.Referral();
			// Section and post id together select this post's referrals.
			referral.SectionID=csPost.SectionID;
			referral.PostID=csPost.PostID;
			ReferralSet referrals = Components.Referrals.GetReferrals(referral, 1, 1);
			ReferralListSerialized wsReferrals = new CommunityServer.WebServices.Serialization.Blogs.ReferralListSerialized();
			ListSerialized<ReferralSerialized> posts = new ListSerialized<ReferralSerialized>();
			foreach (CommunityServer.Components.Referral newReferral in referrals.Referrals)
			{
				posts.Add (GetReferral(newReferral));
			}
			// Items is assigned even when the set is empty, giving an empty array.
			wsReferrals.Items = posts.ToArray();
			return wsReferrals;
		}

	}
}
