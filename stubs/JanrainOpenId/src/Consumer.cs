// Stands in for the consumer of the Janrain OpenID library (Janrain.OpenId.Consumer: Consumer,
// AuthRequest, ConsumerResponse; no package source serves it). OpenID 1.1 in stateless mode: Begin
// finds the user's OpenID server from the <link rel="openid.server"> (and "openid.delegate") of the
// identity page; the browser goes to the server with a return url carrying a single-use nonce;
// Complete takes the server's answer and has the server itself confirm its signature
// (openid.mode=check_authentication) before the identity is believed.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Janrain.OpenId.Store;

namespace Janrain.OpenId.Consumer
{
	internal class PendingLogin
	{
		public readonly Uri IdentityUrl;
		public readonly Uri DelegateUrl;
		public readonly Uri ServerUrl;

		public PendingLogin(Uri identityUrl, Uri delegateUrl, Uri serverUrl)
		{
			IdentityUrl = identityUrl;
			DelegateUrl = delegateUrl;
			ServerUrl = serverUrl;
		}
	}

	public class Consumer
	{
		private static readonly Regex LinkRegex = new Regex(@"<link\s[^>]*>", RegexOptions.IgnoreCase);
		private static readonly Regex AttributeRegex = new Regex(@"(\w+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
		private readonly MemoryStore store;

		public Consumer(MemoryStore store)
		{
			this.store = store;
		}

		/// <summary>
		/// Reads the identity page (following redirects: the final url is the identity) and
		/// begins a login at its OpenID server. FailureException when the page names none.
		/// </summary>
		public AuthRequest Begin(Uri identityUrl)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(identityUrl);
			Uri finalUrl;
			string html;
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				finalUrl = response.ResponseUri;
				html = reader.ReadToEnd();
			}

			string server = null, delegateUrl = null;
			foreach (Match link in LinkRegex.Matches(html))
			{
				string rel = null, href = null;
				foreach (Match attribute in AttributeRegex.Matches(link.Value))
				{
					string value = HttpUtility.HtmlDecode(attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value);
					if (string.Equals(attribute.Groups[1].Value, "rel", StringComparison.OrdinalIgnoreCase))
						rel = value;
					else if (string.Equals(attribute.Groups[1].Value, "href", StringComparison.OrdinalIgnoreCase))
						href = value;
				}
				if (rel == null || href == null)
					continue;
				foreach (string name in rel.Split(' '))
				{
					if (name == "openid.server" && server == null)
						server = href;
					else if (name == "openid.delegate" && delegateUrl == null)
						delegateUrl = href;
				}
			}

			if (server == null)
				throw new FailureException("No OpenID server is named at " + finalUrl);

			PendingLogin login = new PendingLogin(finalUrl, delegateUrl == null ? finalUrl : new Uri(delegateUrl), new Uri(finalUrl, server));
			return new AuthRequest(store.Add(login), login);
		}

		/// <summary>
		/// The server's answer (the query of the returning request). The identity when the server
		/// confirmed it; CancelException when the user declined; FailureException otherwise.
		/// </summary>
		public ConsumerResponse Complete(NameValueCollection query)
		{
			string mode = query["openid.mode"];
			if (mode == "cancel")
				throw new CancelException();

			PendingLogin login = store.Take(query[AuthRequest.NonceArgument]);
			if (login == null)
				throw new FailureException("The answer belongs to no login begun here (or was used already).");
			if (mode == "error")
				throw new FailureException("The OpenID server reported: " + query["openid.error"]);
			if (mode != "id_res" || query["openid.user_setup_url"] != null)
				throw new FailureException("The OpenID server did not confirm the identity (mode " + mode + ").");

			string identity = query["openid.identity"];
			if (identity == null || new Uri(identity) != login.DelegateUrl)
				throw new FailureException("The server answered for another identity: " + identity);

			string signed = "," + query["openid.signed"] + ",";
			if (signed.IndexOf(",identity,", StringComparison.Ordinal) < 0 || signed.IndexOf(",return_to,", StringComparison.Ordinal) < 0)
				throw new FailureException("The server's answer does not sign the identity and return url.");

			if (!CheckAuthentication(login.ServerUrl, query))
				throw new FailureException("The OpenID server did not confirm its signature.");

			return new ConsumerResponse(login.IdentityUrl);
		}

		/// <summary>
		/// Sends the answer's openid.* fields back to the server as a check_authentication request;
		/// true when it answers is_valid:true.
		/// </summary>
		private static bool CheckAuthentication(Uri serverUrl, NameValueCollection query)
		{
			StringBuilder body = new StringBuilder();
			foreach (string key in query)
			{
				if (key == null || !key.StartsWith("openid.", StringComparison.Ordinal))
					continue;
				string value = key == "openid.mode" ? "check_authentication" : query[key];
				if (body.Length > 0)
					body.Append('&');
				body.Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(value));
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serverUrl);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			byte[] data = Encoding.UTF8.GetBytes(body.ToString());
			request.ContentLength = data.Length;
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);

			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Trim() == "is_valid:true")
						return true;
				}
			}
			return false;
		}
	}

	public class AuthRequest
	{
		internal const string NonceArgument = "nonce";

		public enum Mode
		{
			checkid_immediate,
			checkid_setup
		}

		private readonly string nonce;
		private readonly PendingLogin login;
		private readonly NameValueCollection extraArgs = new NameValueCollection();

		internal AuthRequest(string nonce, PendingLogin login)
		{
			this.nonce = nonce;
			this.login = login;
		}

		/// <summary>
		/// More openid.* arguments for the server (e.g. the simple registration fields).
		/// </summary>
		public NameValueCollection ExtraArgs
		{
			get { return extraArgs; }
		}

		/// <summary>
		/// The url of the OpenID server the browser is sent to; the return url gets the nonce of
		/// this login.
		/// </summary>
		public Uri CreateRedirect(string trustRoot, Uri returnTo, Mode mode)
		{
			UriBuilder returnUrl = new UriBuilder(returnTo);
			NameValueCollection nonceArgs = new NameValueCollection();
			nonceArgs.Add(NonceArgument, nonce);
			UriUtil.AppendQueryArgs(returnUrl, nonceArgs);

			NameValueCollection args = new NameValueCollection();
			args.Add("openid.mode", mode.ToString());
			args.Add("openid.identity", login.DelegateUrl.AbsoluteUri);
			args.Add("openid.return_to", returnUrl.Uri.AbsoluteUri);
			args.Add("openid.trust_root", trustRoot);
			args.Add(extraArgs);

			UriBuilder redirect = new UriBuilder(login.ServerUrl);
			UriUtil.AppendQueryArgs(redirect, args);
			return redirect.Uri;
		}
	}

	public class ConsumerResponse
	{
		private readonly Uri identityUrl;

		internal ConsumerResponse(Uri identityUrl)
		{
			this.identityUrl = identityUrl;
		}

		/// <summary>
		/// The OpenID the user logged in with (the identity page's url).
		/// </summary>
		public Uri IdentityUrl
		{
			get { return identityUrl; }
		}
	}

	public class FailureException : Exception
	{
		public FailureException(string message) : base(message)
		{
		}
	}

	public class CancelException : Exception
	{
		public CancelException() : base("The OpenID login was cancelled.")
		{
		}
	}
}
