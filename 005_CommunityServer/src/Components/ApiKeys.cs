using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The API keys of users (for the web services), kept by the data provider; a user's list is
	/// cached until one of the user's keys changes.
	/// </summary>
	public static class ApiKeys
	{
		private static string CacheKey(int userId)
		{
			return "ApiKeys-User:" + userId;
		}

		/// <summary>The user's keys; flush reads them from the data provider again.</summary>
		public static List<ApiKey> GetApiKeys(int userId, bool flush)
		{
			if (flush)
				CSCache.Remove(CacheKey(userId));
			return GetApiKeys(userId);
		}

		public static List<ApiKey> GetApiKeys(int userId)
		{
			string key = CacheKey(userId);
			List<ApiKey> keys = CSCache.Get(key) as List<ApiKey>;
			if (keys == null)
			{
				keys = CommonDataProvider.Instance().GetApiKeys(userId) ?? new List<ApiKey>();
				CSCache.Insert(key, keys, CSCache.MinuteFactor * 5);
			}
			return keys;
		}

		public static void CreateApiKey(ApiKey apiKey)
		{
			CommonDataProvider.Instance().CreateApiKey(apiKey);
			CSCache.Remove(CacheKey(apiKey.UserId));
		}

		public static void UpdateApiKey(ApiKey apiKey)
		{
			CommonDataProvider.Instance().UpdateApiKey(apiKey);
			CSCache.Remove(CacheKey(apiKey.UserId));
		}

		public static void DeleteApiKey(ApiKey apiKey)
		{
			CommonDataProvider.Instance().DeleteApiKey(apiKey);
			CSCache.Remove(CacheKey(apiKey.UserId));
		}
	}
}
