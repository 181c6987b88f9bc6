/*
 * Maps file extensions to MIME types, and MIME types back to an extension, through one static
 * dictionary. The static constructor first loads built-in defaults. It then applies "mimeType"
 * elements from the CommunityServer/MimeTypes configuration section, which can add extensions or
 * replace the default ones. Both lookups are case-insensitive. They fall back to
 * "application/octet-stream" or "unknown" when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace CommunityServer.Configuration
{
	public static class MimeTypeConfiguration
	{
		private static Dictionary<string, string> MimeTypes;
		/// <summary>
		/// Defaults are added first and configuration entries are set through the indexer
		/// afterwards, so a configured extension overrides a built-in one instead of raising a
		/// duplicate-key error.
		/// </summary>
		static MimeTypeConfiguration()
		{
			// build default file types
			MimeTypes = new Dictionary<string, string>();
			MimeTypes.Add("csv", "application/vnd.ms-excel");
			MimeTypes.Add("css", "text/css");
			MimeTypes.Add("js", "text/javascript");
			MimeTypes.Add("doc", "application/msword");
			MimeTypes.Add("gif", "image/gif");
			MimeTypes.Add("bmp", "image/bmp");
			MimeTypes.Add("htm", "text/html");
			MimeTypes.Add("html", "text/html");
			MimeTypes.Add("jpeg", "image/jpeg");
			MimeTypes.Add("jpg", "image/jpeg");
			MimeTypes.Add("pdf", "application/pdf");
			MimeTypes.Add("png", "image/png");
			MimeTypes.Add("ppt", "application/vnd.ms-powerpoint");
			MimeTypes.Add("rtf", "application/msword");
			MimeTypes.Add("txt", "text/plain");
			MimeTypes.Add("xls", "application/vnd.ms-excel");
			MimeTypes.Add("xml", "text/xml");
			MimeTypes.Add("wmv", "video/x-ms-wmv");
			MimeTypes.Add("wma", "video/x-ms-wmv");
			MimeTypes.Add("mpeg", "video/mpeg");
			MimeTypes.Add("mpg", "video/mpeg");
			MimeTypes.Add("mpa", "video/mpeg");
			MimeTypes.Add("mpe", "video/mpeg");
			MimeTypes.Add("mov", "video/quicktime");
			MimeTypes.Add("qt", "video/quicktime");
			MimeTypes.Add("avi", "video/x-msvideo");
			MimeTypes.Add("asf", "video/x-ms-asf");
			MimeTypes.Add("asr", "video/x-ms-asf");
			MimeTypes.Add("asx", "video/x-ms-asf");
			MimeTypes.Add("swf", "application/x-shockwave-flash");

			// now read from configuration
			XmlNode config = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/MimeTypes");
			if (config != null)
			{
				foreach(XmlNode child in config.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Comment && child.Name == "mimeType")
					{
						// Both attributes are read without a null check, so each mimeType element
						// needs both of them.
						string extensions = child.Attributes["extensions"].Value.Trim();
						string mimeType = child.Attributes["mimeType"].Value.Trim();

						// Extensions are comma-separated, lower-cased and may have a leading dot:
						// ".OGG, ogv" gives "ogg" and "ogv". Empty entries are skipped.
						foreach(string extension in extensions.Split(','))
						{
							string ext = extension.Trim().ToLower();

							if (ext.StartsWith("."))
								ext = ext.Substring(1);

							if (ext.Length > 0)
								MimeTypes[ext] = mimeType;
						}
					}
				}
			}
		}
		
		public static string GetMimeType(string fileName)
		{
			int extIndex = fileName.LastIndexOf('.');
			// A dot at position 0 (".htaccess") or a dot before the last backslash does not count
			// as an extension. "docs\report.PDF" gives "pdf", which maps to application/pdf.
			if (extIndex > 0 && extIndex > fileName.LastIndexOf('\\'))
			{
				string ext = fileName.Substring(extIndex + 1).ToLower(CultureInfo.InvariantCulture);
				if (MimeTypes != null && MimeTypes.ContainsKey(ext))
					return MimeTypes[ext];
			}

			return "application/octet-stream";
		}

		/// <summary>
		/// Returns the first key, in dictionary enumeration order, whose MIME type matches
		/// case-insensitively. Types shared by several extensions, such as image/jpeg, still return
		/// just one key.
		/// </summary>
		public static string GetExtension(string mimeType)
		{
			if (MimeTypes != null)
			{
				mimeType = mimeType.ToLower();
				foreach(string key in MimeTypes.Keys)
				{
					if (MimeTypes[key].ToLower() == mimeType)
						return key;
				}
			}

			return "unknown";
		}
	}
}
