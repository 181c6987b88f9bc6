/*
 * Static helpers that reject null or empty OpenId input before passing it to the shared data
 * provider instance. Rejected input gives false or null rather than an exception. Each check
 * differs: adding and deleting also need an attached User, while lookup by URL needs only the URL.
 */
using System;

namespace CommunityServer.Components
{
	public class OpenIds
	{
		public static bool OpenIdExists(string openIdUrl)
		{
			OpenId openId = new OpenId(openIdUrl);
			return OpenIdExists(openId);
		}

		public static bool OpenIdExists(OpenId openId)
		{
			if(openId == null || string.IsNullOrEmpty(openId.Url))
				return false;

			return CommonDataProvider.Instance().OpenIdExists(openId.Url);
		}

		public static User GetOpenIdUser(string openIdUrl)
		{
			if(String.IsNullOrEmpty(openIdUrl))
				return null;
			int userId = CommonDataProvider.Instance().GetUserIdFromOpenId(openIdUrl);
			// Ids below 1 mean no user is linked to the URL, so null is returned without loading a
			// user.
			if(userId < 1)
				return null;
			return Users.GetUser(userId, false);
		}

		public static System.Collections.Generic.List<OpenId> GetOpenIds(User user)
		{
			if(user == null)
				return null;
			return CommonDataProvider.Instance().GetUsersOpenIds(user);
		}

		public static bool AddOpenId(OpenId openId)
		{
			if(openId == null || string.IsNullOrEmpty(openId.Url) || openId.User == null)
				return false;

			return CommonDataProvider.Instance().AddOpenId(openId);
		}
		public static bool DeleteOpenId(OpenId openId)
		{
			if(openId == null || string.IsNullOrEmpty(openId.Url) || openId.User == null)
				return false;

			return CommonDataProvider.Instance().DeleteOpenId(openId.Url, openId.User.UserID);
		}
	}
}
