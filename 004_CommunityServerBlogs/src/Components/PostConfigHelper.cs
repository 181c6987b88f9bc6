namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Static helpers for setting, clearing and testing BlogPostConfig flags.
	/// </summary>
	public class PostConfigHelper
	{
		private PostConfigHelper()
		{ }

		/// <summary>
		/// Sets the passed in type.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="change"></param>
		/// <param name="isSelected"></param>
		/// <returns></returns>
		public static BlogPostConfig SetPostConfig(BlogPostConfig current, BlogPostConfig change, bool isSelected)
		{
			if (isSelected)
			{
				// Sets every bit in change and leaves the other bits as they were.
				current = current | change;
			}
			else
			{
				// Clears only the bits in change.
				current = current & ~change;
			}
			return current;
		}

		/// <summary>
		/// Gets the current post configuration.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="valueToCheck"></param>
		/// <returns></returns>
		public static bool GetPostConfig(BlogPostConfig current, BlogPostConfig valueToCheck)
		{
			return IsPostConfigSelected(current, valueToCheck);
		}

		public static bool IsPostConfigSelected(BlogPostConfig current, BlogPostConfig item)
		{
			// Returns true only when every bit of item is set. An item of zero always returns
			// true.
			return (current & item) == item;
		}

	}
}
