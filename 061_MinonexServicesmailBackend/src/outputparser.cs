using System;

namespace Minonex.Services.mail.Backend
{
	/// <summary>
	/// Summary description for outputparser.
	/// </summary>
	internal class outputparser
	{
		/// <summary>
		///		Parses out data with a separating character for a single line of output
		/// </summary>
		/// <param name="data"></param>
		/// <param name="separator"></param>
		public static string[] ParseData(string data, char separator)
		{
			// Empty input gives an empty array, where Split would give {""}. This keeps empty
			// backend output from producing a blank entry.
			if (data == "") return new string[] {};
			return(data.Split(separator));
		}

		/// <summary>
		///		Parses out data which is separated by new lines
		/// </summary>
		/// <param name="data"></param>
		public static string[] ParseNLSeparatedData(string data)
		{
			// CRLF is normalized and trailing newlines are dropped. For example, "a\r\nb\r\n\r\n"
			// gives {"a","b"}, while blank lines in the middle are kept.
			string tmp = data.Replace("\r\n", "\n").TrimEnd('\n');

			return ParseData(tmp, '\n');
		}
	}
}
