using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace CommunityServer.WebServices.Common
{
	/// <summary>
	/// Static helpers used by the web service layer. All members are stateless; the regex objects
	/// are created once per nested holder class and shared.
	/// </summary>
	internal static class Utilities
	{
		public static int DefaultPageIndex
		{
			get { return 0; }
		}

		public static int DefaultPageSize
		{
			get { return 20; }
		}

		/// <summary>
		/// Copies every non-public instance field of the source onto the field of the same name on
		/// the target, skipping fields marked with IgnoreMapping. FlattenHierarchy has no effect on
		/// instance fields, so private fields declared on base classes of the source are not
		/// copied. Throws if the target lacks a same-named field, because toField is then null.
		/// </summary>
		public static void MapProperties(object to, object from)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			FieldInfo[] fields = from.GetType().GetFields(flags);
			FieldInfo toField;
			// map to ignore class
			foreach (FieldInfo field in fields)
			{
				// The IgnoreMapping check reads only attributes declared directly on the field,
				// not inherited ones.
				if (field.GetCustomAttributes(typeof(IgnoreMapping), false).Length == 0)
				{
					toField = to.GetType().GetField(field.Name, flags);
					toField.SetValue(to, field.GetValue(from));
				}
			}
		}

		#region Null Service Check

		public static void CheckServiceForNull(object service)
		{
			if (service == null)
				throw new NullReferenceException("Service cannot be null.");
		}

		#endregion

		#region URL Encoder/Decoder

		private static Regex _fileComponentTextToEscape
		{
			get { return __fileComponentTextToEscape.instance; }
		}

		private static Regex _escapePeriod
		{
			get { return __escapePeriod.instance; }
		}

		public static Regex _fileComponentTextToUnescape
		{
			get { return __fileComponentTextToUnescape.instance; }
		}

		/// <summary>
		/// Spaces become '-', and other characters outside letters, digits and periods become '_'
		/// followed by hex bytes and another '_'. For example "a b!.txt" becomes "a-b_2100_.txt".
		/// </summary>
		public static string UrlEncodeFileComponent(string text)
		{
			return UrlEncode(text, _fileComponentTextToEscape, '-', '_');
		}

		public static string UrlDecodeFileComponent(string text)
		{
			return UrlDecode(text, _fileComponentTextToUnescape);
		}

		/// <summary>
		/// Runs of disallowed characters are escaped as one group between two escapePrefix
		/// characters. Existing '-' and '_' characters are escaped too, so they cannot be confused
		/// with the markers on decode.
		/// </summary>
		private static string UrlEncode(string text, Regex pattern, char spaceReplacement, char escapePrefix)
		{
			Match match;
			StringBuilder builder;
			bool escapePeriod;
			int previousIndex;
			string temp;

			// if we don't have a string, just return it
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			// check if text containing periods needs to be escaped. This is required in cases where the 
			// web.config file is included as an attachment or the file name is required to be preserved.
			// perform a regex match against an object containing a list of file exetensions that requires large extension handling
			escapePeriod = _escapePeriod.IsMatch(text);

			// find our first match
			match = pattern.Match(text);

			// start building our string
			builder = new StringBuilder();

			// track the index we're at in the string
			previousIndex = 0;

			// loop until we're out of matches
			while (match.Value != string.Empty)
			{
				// if we have text between our previous match and our new one
				// then append that text.
				if (previousIndex != match.Index)
				{
					builder.Append(text.Substring(previousIndex, match.Index - previousIndex));
				}

				// if our match is a space then add the space replacement
				if (match.Value == " ")
				{
					builder.Append(spaceReplacement);
				}
				// if the match is a period then we need to do some special work
				// to determine what we want to do with the period.
				else if (match.Value == "." &&
					(!escapePeriod && match.Index != text.Length - 1 && text.Substring(match.Index + 1, 1) != "."))
				{
					builder.Append(".");
				}
				// otherwise we append an escaped version of the text.
				else
				{
					builder.Append(escapePrefix);
					// and this is the funny looking magic to perform the urlencoding
					byte[] bytes = Encoding.Unicode.GetBytes(match.Value);
					if (bytes != null)
					{
						foreach (byte myByte in bytes)
						{
							// The "X" format drops a leading zero, so a zero is padded back on to
							// keep exactly two hex digits per byte. The decoder relies on that
							// fixed width.
							temp = myByte.ToString("X");
							if (temp.Length == 1)
								builder.Append("0");
							builder.Append(temp);
						}
					}
					builder.Append(escapePrefix);
				}

				// move our previous match index to the beginning of the last found match + its length.
				previousIndex = match.Index + match.Length;

				// move to the next match
				match = pattern.Match(text, previousIndex);
			}

			// if there is still text left over then we just append it.
			if (previousIndex < text.Length)
			{
				builder.Append(text.Substring(previousIndex));
			}

			// return the string we built.
			return builder.ToString();
		}

		/// <summary>
		/// Reverses UrlEncodeFileComponent. Both '-' and a lone '_' decode to a space. A '_' block
		/// decodes only when it holds whole groups of four hex digits; anything else is left as
		/// literal text.
		/// </summary>
		private static string UrlDecode(string text, Regex pattern)
		{
			Match match;
			StringBuilder builder;
			int previousIndex;

			// if we don't have a string, just return it
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			// find our first match
			match = pattern.Match(text);

			// start building our string
			builder = new StringBuilder();

			// track the index we're at in the string
			previousIndex = 0;

			// loop until we're out of matches
			while (match.Value != string.Empty)
			{
				// if we have text between our previous match and our new one
				// then append that text.
				if (previousIndex != match.Index)
				{
					builder.Append(text.Substring(previousIndex, match.Index - previousIndex));
				}

				// if our match is 1 character in length, then we can assume we have a - or _
				// so we modify the result accordingly, otherwise it's an encoded string
				// and we decode it.
				if (match.Value.Length == 1)
				{
					builder.Append(" ");
				}
				else
				{
					// convert multi-byte unicode encoded text to original value
					byte[] bytes = new byte[(match.Value.Length - 2) / 2];
					for (int i = 1; i < match.Value.Length - 1; i += 2)
					{
						bytes[(i - 1) / 2] = byte.Parse(match.Value.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
					}
					builder.Append(Encoding.Unicode.GetString(bytes));
				}

				// move our previous match index to the beginning of the last found match + its length.
				previousIndex = match.Index + match.Length;

				// move to the next match
				match = pattern.Match(text, previousIndex);
			}

			// if there is still text left over then we just append it.
			if (previousIndex < text.Length)
			{
				builder.Append(text.Substring(previousIndex));
			}

			// return the string we built.
			return builder.ToString();
		}

		#region Singleton Regex Pattern Objects

		private class __fileComponentTextToEscape
		{
			/// <summary>
			/// The character class holds letters, digits, space and period. A run of anything else
			/// matches as one group; a period or a space always matches on its own.
			/// </summary>
			internal static readonly Regex instance = new Regex(@"([^A-Za-z0-9 \.]+|\.| )", RegexOptions.Compiled | RegexOptions.Singleline);
		}

		private class __escapePeriod
		{
			internal static readonly Regex instance = new Regex(@"(?:\.config|\.ascx|\.asax|\.cs|\.vb)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
		}

		private class __fileComponentTextToUnescape
		{
			/// <summary>
			/// The '_hex_' alternative is listed first so that the whole escaped block wins over
			/// the lone '_' alternative.
			/// </summary>
			internal static readonly Regex instance = new Regex(@"((?:_(?:[0-9a-f][0-9a-f][0-9a-f][0-9a-f])+_)|_|\-)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
		}

		#endregion

		#endregion

	}
}
