using System.Text;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// File names and their content types: Encode makes a file name safe to be part of a stored
	/// file's name (letters, digits, '-', '_' and '.' stay; any other character becomes '_' and the
	/// hex of its UTF-8 bytes); GetMapping gives the content type for a file name.
	/// </summary>
	public static class MimeMap
	{
		public static string Encode(string fileName)
		{
			if (fileName == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder(fileName.Length);
			foreach (char c in fileName)
			{
				if ((c < 128 && char.IsLetterOrDigit(c)) || c == '-' || c == '_' || c == '.')
					sb.Append(c);
				else
					foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
						sb.Append('_').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		public static string GetMapping(string fileName)
		{
			return MimeTypeConfiguration.GetMimeType(fileName);
		}
	}
}
