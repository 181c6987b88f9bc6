// Stands in for Janrain.OpenId.TrustRoot of the Janrain OpenID library (no package source serves it):
// the part of the web a relying party asks the user to trust, and whether a return url lies in it.
using System;

namespace Janrain.OpenId
{
	public class TrustRoot
	{
		private readonly Uri root;
		private readonly bool wildcard;

		/// <summary>
		/// An absolute http/https url without a fragment; its host may begin with "*." to cover
		/// the sub-domains. Anything else throws UriFormatException.
		/// </summary>
		public TrustRoot(string unparsed)
		{
			string text = unparsed;
			int hostStart = text.IndexOf("://", StringComparison.Ordinal);
			if (hostStart > 0 && string.CompareOrdinal(text, hostStart + 3, "*.", 0, 2) == 0)
			{
				wildcard = true;
				text = text.Remove(hostStart + 3, 2);
			}

			Uri uri;
			if (!Uri.TryCreate(text, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) || uri.Fragment.Length > 0)
				throw new UriFormatException("Not a valid trust root: " + unparsed);
			root = uri;
		}

		/// <summary>
		/// True when the url has the trust root's scheme and port, its host (or, with a wildcard, a
		/// sub-domain of it) and a path at or below the trust root's path.
		/// </summary>
		public bool ValidateUrl(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				return false;
			if (uri.Scheme != root.Scheme || uri.Port != root.Port)
				return false;

			string host = uri.Host.ToLowerInvariant();
			string rootHost = root.Host.ToLowerInvariant();
			if (host != rootHost && !(wildcard && host.EndsWith("." + rootHost, StringComparison.Ordinal)))
				return false;

			string path = uri.AbsolutePath;
			string rootPath = root.AbsolutePath;
			if (path == rootPath || rootPath.EndsWith("/", StringComparison.Ordinal))
				return path.StartsWith(rootPath, StringComparison.Ordinal);
			return path.StartsWith(rootPath + "/", StringComparison.Ordinal);
		}

		public override string ToString()
		{
			return root.ToString();
		}
	}
}
