// Stands in for Janrain.OpenId.UriUtil of the Janrain OpenID library (no package source serves it):
// the normal form of an OpenID as typed and adding arguments to a url's query.
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Janrain.OpenId
{
	public static class UriUtil
	{
		/// <summary>
		/// "example.org/ann" becomes http://example.org/ann; an http/https url stays as it is (with
		/// "/" as the path when it has none). Any other scheme is refused.
		/// </summary>
		public static Uri NormalizeUri(string uriStr)
		{
			string text = uriStr.Trim();
			if (text.IndexOf("://", StringComparison.Ordinal) < 0)
				text = "http://" + text;

			Uri uri = new Uri(text);
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
				throw new UriFormatException("An OpenID is an http or https url: " + uriStr);
			return new UriBuilder(uri).Uri;
		}

		/// <summary>
		/// Adds each value of args (url-encoded) after the query the builder already has.
		/// </summary>
		public static void AppendQueryArgs(UriBuilder builder, NameValueCollection args)
		{
			StringBuilder query = new StringBuilder(builder.Query.TrimStart('?'));
			foreach (string key in args)
			{
				string[] values = args.GetValues(key);
				if (values == null)
					continue;
				foreach (string value in values)
				{
					if (query.Length > 0)
						query.Append('&');
					query.Append(HttpUtility.UrlEncode(key ?? string.Empty)).Append('=').Append(HttpUtility.UrlEncode(value));
				}
			}
			builder.Query = query.ToString();
		}
	}
}
