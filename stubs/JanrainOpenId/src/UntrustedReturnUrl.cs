// Stands in for Janrain.OpenId.Server.UntrustedReturnUrl of the Janrain OpenID library (no package
// source serves it): a return url that lies outside the trust root.
using System;
using System.Collections.Specialized;

namespace Janrain.OpenId.Server
{
	public class UntrustedReturnUrl : Exception
	{
		public UntrustedReturnUrl(NameValueCollection query, Uri returnTo, string trustRoot)
			: base("The return url " + returnTo + " is not within the trust root " + trustRoot)
		{
		}
	}
}
