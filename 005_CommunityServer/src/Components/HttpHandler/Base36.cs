using System;
using System.Text;

namespace CommunityServer.Components.HttpHandler
{
	/// <summary>
	/// Numbers written with the digits 0-9 and A-Z (short url codes, file names).
	/// </summary>
	public sealed class Base36
	{
		private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		private Base36()
		{
		}

		public static string NumberToBase36(long value)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException("value", "Only numbers of 0 and above can be written in base 36.");
			if (value == 0)
				return "0";

			StringBuilder sb = new StringBuilder();
			while (value > 0)
			{
				sb.Insert(0, Digits[(int)(value % 36)]);
				value /= 36;
			}
			return sb.ToString();
		}

		/// <summary>
		/// The number the code stands for (either case); -1 for an empty code or one with another
		/// character.
		/// </summary>
		public static long Base36ToNumber(string code)
		{
			if (string.IsNullOrEmpty(code))
				return -1;

			long value = 0;
			foreach (char c in code.ToUpperInvariant())
			{
				int digit = Digits.IndexOf(c);
				if (digit < 0)
					return -1;
				value = checked(value * 36 + digit);
			}
			return value;
		}
	}
}
