using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Sets, clears and tests the flags of an application's post configuration enum (the post's
	/// PostConfiguration column).
	/// </summary>
	public static class PostConfigHelper
	{
		/// <summary>Sets (isSelected) or clears the bits of change and leaves the others.</summary>
		public static T SetPostConfig<T>(T current, T change, bool isSelected) where T : struct
		{
			long value = Convert.ToInt64(current);
			long bits = Convert.ToInt64(change);
			return (T)Enum.ToObject(typeof(T), isSelected ? value | bits : value & ~bits);
		}

		/// <summary>True when every bit of item is set.</summary>
		public static bool IsPostConfigSelected<T>(T current, T item) where T : struct
		{
			long bits = Convert.ToInt64(item);
			return (Convert.ToInt64(current) & bits) == bits;
		}
	}
}
