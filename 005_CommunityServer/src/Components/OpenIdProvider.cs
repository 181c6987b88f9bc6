using System;
using System.Web.UI;

namespace CommunityServer.Components
{
	/// <summary>
	/// The OpenID consumer the site is configured with (providers section "OpenIdProvider").
	/// Instance() is null when none is configured, which switches OpenID logins off.
	/// </summary>
	public abstract class OpenIdProvider
	{
		private static readonly OpenIdProvider _instance;

		static OpenIdProvider()
		{
			_instance = SingletonProviderHelper.LoadInstance("OpenIdProvider", null) as OpenIdProvider;
		}

		public static OpenIdProvider Instance()
		{
			return _instance;
		}

		/// <summary>
		/// Sends the browser to the user's OpenID server, asking for the given profile fields.
		/// </summary>
		public abstract void PerformLogin(string openId, Page page, string[] requiredFields, string[] requestFields);

		/// <summary>
		/// Checks the server's answer on the returning request and gives the confirmed identity.
		/// </summary>
		public abstract Uri CompleteConsumption(Page page);

		/// <summary>
		/// The canonical form of an OpenID as the user typed it.
		/// </summary>
		public abstract Uri NormalizeUri(string uriStr);
	}
}
