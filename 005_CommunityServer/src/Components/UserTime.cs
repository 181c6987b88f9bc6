using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Converts between the server's time (SiteSettings.TimezoneOffset hours from GMT, in which
	/// the site keeps its dates) and the current user's time (the profile's time zone).
	/// </summary>
	public static class UserTime
	{
		/// <summary>The user's offset from the server's zone, in hours.</summary>
		private static double UserOffset(User user)
		{
			double serverOffset = CSContext.Current.SiteSettings.TimezoneOffset;
			if (user == null || user.Profile == null)
				return 0;
			return user.Profile.Timezone - serverOffset;
		}

		/// <summary>Now, in the current user's time.</summary>
		public static DateTime CurrentUserTime
		{
			get { return ConvertToUserTime(DateTime.Now); }
		}

		public static DateTime ConvertToUserTime(DateTime serverTime)
		{
			return ConvertToUserTime(serverTime, CSContext.Current.User);
		}

		public static DateTime ConvertToUserTime(DateTime serverTime, User user)
		{
			if (serverTime == DateTime.MinValue || serverTime == DateTime.MaxValue)
				return serverTime;
			return serverTime.AddHours(UserOffset(user));
		}

		public static DateTime ConvertToServerTime(DateTime userTime)
		{
			return ConvertToServerTime(userTime, CSContext.Current.User);
		}

		public static DateTime ConvertToServerTime(DateTime userTime, User user)
		{
			if (userTime == DateTime.MinValue || userTime == DateTime.MaxValue)
				return userTime;
			return userTime.AddHours(-UserOffset(user));
		}
	}
}
