using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Helpers the whole platform shares: string checks, encoding, site paths and image resizing.
	/// </summary>
	public sealed class Globals
	{
		private Globals()
		{
		}

		#region Strings and values

		public static bool IsNullorEmpty(string text)
		{
			return text == null || text.Trim().Length == 0;
		}

		public static int SafeInt(string text, int defaultValue)
		{
			int value;
			return int.TryParse(text, out value) ? value : defaultValue;
		}

		public static bool SafeBool(string text, bool defaultValue)
		{
			bool value;
			return bool.TryParse(text, out value) ? value : defaultValue;
		}

		public static bool IsDate(string text)
		{
			DateTime value;
			return !IsNullorEmpty(text) && DateTime.TryParse(text, out value);
		}

		public static bool TryParseGuid(string text, out Guid value)
		{
			value = Guid.Empty;
			if (IsNullorEmpty(text))
				return false;
			try
			{
				value = new Guid(text.Trim());
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}
		}

		/// <summary>
		/// True when an object asked for as relatedType may be of the given type (one of the two
		/// derives from or implements the other).
		/// </summary>
		public static bool MayBeType(Type type, Type relatedType)
		{
			if (type == null || relatedType == null)
				return false;
			return relatedType.IsAssignableFrom(type) || type.IsAssignableFrom(relatedType);
		}

		public static Collection<T> MakeCollection<T>(IEnumerable<T> items)
		{
			Collection<T> collection = new Collection<T>();
			if (items != null)
			{
				foreach (T item in items)
					collection.Add(item);
			}
			return collection;
		}

		public static List<T> MakeList<T>(System.Collections.IEnumerable items)
		{
			List<T> list = new List<T>();
			if (items != null)
			{
				foreach (object item in items)
					list.Add((T)item);
			}
			return list;
		}

		/// <summary>
		/// Application keys are lower case letters, digits, '-' and '_'. The key made from the text
		/// is returned in key (spaces become '_', other characters are dropped); the result tells
		/// whether the text already was a valid key.
		/// </summary>
		public static bool ValidateApplicationKey(string text, out string key)
		{
			if (IsNullorEmpty(text))
			{
				key = string.Empty;
				return false;
			}

			StringBuilder sb = new StringBuilder();
			foreach (char c in text.Trim().ToLowerInvariant())
			{
				if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_')
					sb.Append(c);
				else if (char.IsWhiteSpace(c))
					sb.Append('_');
			}
			key = sb.ToString();
			return key == text;
		}

		#endregion

		#region Encoding

		public static string HtmlEncode(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		public static string HtmlDecode(string text)
		{
			return HttpUtility.HtmlDecode(text);
		}

		/// <summary>
		/// Encodes text once, whether or not it was encoded already.
		/// </summary>
		public static string EnsureHtmlEncoded(string text)
		{
			return HtmlEncode(HtmlDecode(text));
		}

		public static string UrlEncode(string text)
		{
			return HttpUtility.UrlEncode(text);
		}

		public static string UrlDecode(string text)
		{
			return HttpUtility.UrlDecode(text);
		}

		/// <summary>
		/// Encodes one segment of a url path, so that '/', '?', '#', '+' and '.' inside it survive.
		/// </summary>
		public static string UrlEncodePathComponent(string text)
		{
			if (text == null)
				return null;
			return Uri.EscapeDataString(text).Replace(".", "%2E");
		}

		public static string UrlDecodePathComponent(string text)
		{
			if (text == null)
				return null;
			return Uri.UnescapeDataString(text);
		}

		/// <summary>
		/// Encodes a file name for use in a url; the extension dot stays readable.
		/// </summary>
		public static string UrlEncodeFileComponent(string text)
		{
			if (text == null)
				return null;
			return Uri.EscapeDataString(text);
		}

		public static string UrlDecodeFileComponent(string text)
		{
			if (text == null)
				return null;
			return Uri.UnescapeDataString(text);
		}

		#endregion

		#region Urls and paths

		public static SiteUrls GetSiteUrls()
		{
			return SiteUrls.Instance();
		}

		/// <summary>
		/// The virtual root of the application, with no trailing slash ("" at the site root).
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				string path = HttpContext.Current != null ? HttpContext.Current.Request.ApplicationPath : HttpRuntime.AppDomainAppVirtualPath;
				if (path == null || path == "/")
					return string.Empty;
				return path.TrimEnd('/');
			}
		}

		/// <summary>
		/// Scheme, host and (when not the default) port of the url, e.g. "http://localhost:8080".
		/// </summary>
		public static string HostPath(Uri uri)
		{
			string port = uri.IsDefaultPort ? string.Empty : ":" + uri.Port.ToString();
			return uri.Scheme + "://" + uri.Host + port;
		}

		/// <summary>
		/// Makes an application url absolute with the host of the current request (or of the
		/// site's url outside a request). Absolute urls are returned unchanged.
		/// </summary>
		public static string FullPath(string local)
		{
			if (IsNullorEmpty(local))
				return local;

			if (local.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || local.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				return local;

			if (local.StartsWith("~/"))
				local = ApplicationPath + local.Substring(1);

			CSContext context = CSContext.Current;
			if (context.IsWebRequest)
				return HostPath(context.Context.Request.Url) + local;
			return HostPath(context.CurrentUri) + local;
		}

		/// <summary>
		/// The path ("~/..." or from the site root) made absolute against the given base url.
		/// </summary>
		public static string FullPath(string baseUrl, string path)
		{
			if (IsNullorEmpty(path) || path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				return path;
			if (path.StartsWith("~/"))
				path = ApplicationPath + path.Substring(1);
			return baseUrl.TrimEnd('/') + (path.StartsWith("/") ? path : "/" + path);
		}

		/// <summary>
		/// An application-relative url ("~/...") made into a path from the site root and escaped.
		/// </summary>
		public static string GetApplicationEscapedUrl(string url)
		{
			if (IsNullorEmpty(url))
				return url;
			if (url.StartsWith("~/"))
				url = ApplicationPath + url.Substring(1);
			return Uri.EscapeUriString(Uri.UnescapeDataString(url));
		}

		/// <summary>
		/// Adds a query string to a url, with '?' or '&amp;' as needed. With urlEncoded the
		/// '&amp;' is written as "&amp;amp;" for use inside html.
		/// </summary>
		public static string AppendQuerystring(string url, string querystring)
		{
			return AppendQuerystring(url, querystring, false);
		}

		public static string AppendQuerystring(string url, string querystring, bool urlEncoded)
		{
			if (IsNullorEmpty(querystring))
				return url;
			string separator = url.IndexOf('?') >= 0 ? (urlEncoded ? "&amp;" : "&") : "?";
			return url + separator + querystring;
		}

		/// <summary>
		/// Folder of the current site theme.
		/// </summary>
		public static string GetSkinPath()
		{
			return ApplicationPath + "/Themes/" + CSContext.Current.SiteTheme;
		}

		/// <summary>
		/// Extension of a file name or url, without the dot (empty when there is none).
		/// </summary>
		public static string GetExtension(string fileName)
		{
			if (IsNullorEmpty(fileName))
				return string.Empty;
			int query = fileName.IndexOfAny(new char[] { '?', '#' });
			if (query >= 0)
				fileName = fileName.Substring(0, query);
			int dot = fileName.LastIndexOf('.');
			int slash = fileName.LastIndexOfAny(new char[] { '/', '\\' });
			if (dot < 0 || dot < slash)
				return string.Empty;
			return fileName.Substring(dot + 1);
		}

		public static string GetPreviewImageUrl(string fileName, FileThumbnailSize size)
		{
			return GetPreviewImageUrl(fileName, size, false);
		}

		/// <summary>
		/// The icon that stands for a file type: utility/filethumbnails/{size}/{extension}.gif
		/// (folder.gif for folders, file.gif when there is no extension).
		/// </summary>
		public static string GetPreviewImageUrl(string fileName, FileThumbnailSize size, bool isFolder)
		{
			string icon = isFolder ? "folder" : GetExtension(fileName).ToLowerInvariant();
			if (IsNullorEmpty(icon))
				icon = "file";
			return ApplicationPath + "/utility/filethumbnails/" + size.ToString().ToLowerInvariant() + "/" + icon + ".gif";
		}

		public static bool IsValidHttpUrl(string url)
		{
			Uri uri;
			return !IsNullorEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Follows a "ReturnUrl" query value when there is one; false when there is none.
		/// </summary>
		public static bool RedirectSiteUrl()
		{
			CSContext context = CSContext.Current;
			string returnUrl = context.ReturnUrl;
			if (IsNullorEmpty(returnUrl))
				return false;
			context.Context.Response.Redirect(returnUrl, true);
			return true;
		}

		/// <summary>
		/// When the site's SSL setting covers requiredFor (All covers every page, Password the
		/// pages that take passwords) and the request is not secure, the browser is sent to the same
		/// url over https.
		/// </summary>
		public static void ValidateSecureConnection(SSLSettings requiredFor, HttpContext context)
		{
			SSLSettings setting = CommunityServer.Configuration.CSConfiguration.GetConfig().SSL;
			bool required = setting == SSLSettings.All || (setting == SSLSettings.Password && requiredFor == SSLSettings.Password);
			if (!required || requiredFor == SSLSettings.Ignore || context.Request.IsSecureConnection)
				return;

			UriBuilder secure = new UriBuilder(context.Request.Url);
			secure.Scheme = Uri.UriSchemeHttps;
			secure.Port = -1;
			context.Response.Redirect(secure.Uri.ToString(), true);
		}

		public static void Return404(HttpContext context)
		{
			context.Response.StatusCode = 404;
			context.Response.SuppressContent = true;
			context.Response.End();
		}

		#endregion

		#region Images

		/// <summary>
		/// An img tag for the image shown within width x height.
		/// </summary>
		public static string ResizeImageHtml(string url, int height, int width)
		{
			return ResizeImageHtml(url, height, width, false);
		}

		/// <summary>
		/// With scaleToFit the image keeps its proportions inside the box (max-width/max-height);
		/// otherwise it is drawn at exactly width x height.
		/// </summary>
		public static string ResizeImageHtml(string url, int height, int width, bool scaleToFit)
		{
			string style = scaleToFit
				? string.Format("max-width:{0}px;max-height:{1}px;", width, height)
				: string.Format("width:{0}px;height:{1}px;", width, height);
			return string.Format("<img src=\"{0}\" style=\"{1}\" alt=\"\" border=\"0\" />", HtmlEncode(url), style);
		}

		/// <summary>
		/// Keeps the image control within width x height (its proportions kept by the browser).
		/// </summary>
		public static void ResizeImageHtml(System.Web.UI.WebControls.Image image, int height, int width)
		{
			image.Style["max-width"] = width.ToString() + "px";
			image.Style["max-height"] = height.ToString() + "px";
		}

		/// <summary>
		/// The image scaled down to fit height x width (proportions kept), written in the given
		/// format. The returned stream is positioned at its start.
		/// </summary>
		public static MemoryStream ResizeImage(Stream stream, int height, int width, ImageFormat format)
		{
			using (Image source = Image.FromStream(stream))
			{
				return ResizeImage(source, height, width, format);
			}
		}

		/// <summary>
		/// Keeps the format of the upload when it is JPEG or GIF, else writes PNG; the extension of
		/// the written format is returned in fileExtension.
		/// </summary>
		public static MemoryStream ResizeImage(Stream stream, int height, int width, out string fileExtension)
		{
			using (Image source = Image.FromStream(stream))
			{
				ImageFormat format = ImageFormat.Png;
				fileExtension = "png";
				if (source.RawFormat.Equals(ImageFormat.Jpeg))
				{
					format = ImageFormat.Jpeg;
					fileExtension = "jpg";
				}
				else if (source.RawFormat.Equals(ImageFormat.Gif))
				{
					format = ImageFormat.Gif;
					fileExtension = "gif";
				}
				return ResizeImage(source, height, width, format);
			}
		}

		private static MemoryStream ResizeImage(Image source, int height, int width, ImageFormat format)
		{
			double scale = Math.Min(1.0, Math.Min((double)width / source.Width, (double)height / source.Height));
			int newWidth = Math.Max(1, (int)Math.Round(source.Width * scale));
			int newHeight = Math.Max(1, (int)Math.Round(source.Height * scale));

			MemoryStream result = new MemoryStream();
			using (Bitmap target = new Bitmap(newWidth, newHeight))
			{
				using (Graphics graphics = Graphics.FromImage(target))
				{
					graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphics.DrawImage(source, 0, 0, newWidth, newHeight);
				}
				target.Save(result, format);
			}
			result.Position = 0;
			return result;
		}

		#endregion
	}
}
