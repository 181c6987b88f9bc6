/*
 * Thin static front over the common data provider for temporary user tokens: creating one for a
 * user, deleting one, validating a user-token pair and expiring old ones. A token created without
 * a date expires three hours after the server's local time.
 */
using System;

using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public static class TemporaryUserTokens
	{
		public static Guid Create(int userID)
		{
			return Create(userID, DateTime.Now.AddHours(3));
		}

		public static Guid Create(int userID, DateTime expirationDate)
		{
			return CommonDataProvider.Instance().CreateTemporaryUserToken(userID, expirationDate);
		}

		public static void Delete(int userID, Guid token)
		{
			CommonDataProvider.Instance().DeleteTemporaryUserToken(userID, token);
		}

		public static bool Validate(int userID, Guid token)
		{
			return CommonDataProvider.Instance().ValidateTemporaryUserToken(userID, token);
		}

		public static void Expire()
		{
			CommonDataProvider.Instance().ExpireTemporaryUserTokens();
		}
	}
}
