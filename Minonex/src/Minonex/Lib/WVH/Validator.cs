using System;
using System.Text.RegularExpressions;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// Checks of addresses and names the panel is given; each throws when the value is not one
	/// (the same rules as the mail plug-in's own checks).
	/// </summary>
	public class Validator
	{
		/// <summary>Four dot-separated numbers 0-255.</summary>
		public static void ValidateIPAddress(string value)
		{
			string[] parts = value.Split('.');
			if (value == "" || parts.Length != 4)
				throw new FormatException("Invalid IP address: " + value);
			foreach (string s in parts)
			{
				int part = Convert.ToInt32(s);
				if (part < 0 || part > 255)
					throw new FormatException("Invalid IP address: " + value);
			}
		}

		/// <summary>An e-mail address of at most 200 characters, the whole value (name@domain.tld).</summary>
		public static void ValidateEmail(string value)
		{
			Match m = Regex.Match(value, @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
			if (value.Length == 0 || value.Length > 200 || !m.Success || m.Value != value)
				throw new FormatException("Invalid e-mail address: " + value);
		}

		/// <summary>
		/// A host name of at most 63 characters with at least two labels, no trailing dot, labels
		/// of letters, digits and '-' that neither begin nor end with '-'.
		/// </summary>
		public static void ValidateFQDN(string value)
		{
			string[] labels = value.Split('.');
			if (value == "" || value.Length > 63 || value.EndsWith(".") || labels.Length < 2)
				throw new FormatException("Invalid domain name: " + value);
			foreach (string s in labels)
			{
				if (s.Length == 0 || s.StartsWith("-") || s.EndsWith("-") || Regex.Match(s, "[a-zA-Z0-9-]+").Value != s)
					throw new FormatException("Invalid domain name: " + value);
			}
		}
	}
}
