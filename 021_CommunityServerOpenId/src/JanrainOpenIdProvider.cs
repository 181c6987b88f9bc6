/*
 * Logs users in through OpenId using the Janrain library. PerformLogin begins authentication by
 * asking for simple registration fields, building a return URL from the current page and a trust
 * root from the application root, checking one against the other, and redirecting the browser to
 * the identity provider. CompleteConsumption runs when the provider sends the browser back; it
 * reads the answer from the query string and returns the identity URL. Both build their consumer
 * on the store returned by MemoryStore.GetInstance().
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web.UI;

using Janrain.OpenId;
using Janrain.OpenId.Consumer;
using Janrain.OpenId.Server;
using Janrain.OpenId.Store;

using CommunityServer.Components;

namespace CommunityServer.OpenId
{
	public class JanrainOpenIdProvider : OpenIdProvider
	{
        public override Uri CompleteConsumption(Page page)
        {
            Janrain.OpenId.Consumer.Consumer consumer = new Janrain.OpenId.Consumer.Consumer(
                MemoryStore.GetInstance());

            // Complete reads the openid.* arguments the provider appended to the return URL that
            // PerformLogin built.
            ConsumerResponse response = consumer.Complete(page.Request.QueryString);
            return response.IdentityUrl;
        }
        
        public override void PerformLogin(
            string openId,
            Page page,
            string[] requiredFields,
            string[] requestFields)
        {
            Janrain.OpenId.Consumer.Consumer consumer = new Janrain.OpenId.Consumer.Consumer(
                MemoryStore.GetInstance());

            Uri openIdUri = UriUtil.NormalizeUri(openId);
            AuthRequest request = consumer.Begin(openIdUri);

            // Field names are joined with commas, so {"email","nickname"} becomes
            // "email,nickname", and an empty array sends an empty string.
            request.ExtraArgs.Add(
                "openid.sreg.required",
                string.Join(",", requiredFields));
            request.ExtraArgs.Add(
                "openid.sreg.optional",
                string.Join(",", requestFields));
            request.ExtraArgs.Add(
                "openid.sreg.policy_url",
                "");

            // strip callback querystring from openidloginhelper
            UriBuilder returnTo = new UriBuilder(page.Request.Url);
            returnTo.Query = String.Empty;

            // copy callback querystring to janraincallback
            NameValueCollection qsParams = new NameValueCollection(page.Request.QueryString.Count);
            foreach (string key in page.Request.QueryString)
            {
                // Protocol arguments from an earlier round are left out so they are not copied
                // into the new return URL, while other page arguments are kept for the callback.
                if (!key.StartsWith("openid.") && key != "nonce" && key != "token")
                {
                    qsParams.Add(key, page.Request.QueryString[key]);
                }
            }
            UriUtil.AppendQueryArgs(returnTo, qsParams);

            UriBuilder trustRoot = GetResolvedTrustRoot("~/", page);
            
            // Force the trust root to be https, if the scheme in the return address is https
            trustRoot.Scheme = returnTo.Scheme;

            // Make sure the port used are the same too.
            trustRoot.Port = returnTo.Port;

            // Janrain does not like it if developers don't do this so we'll do it here for them.
            TrustRoot newTrustRoot = new TrustRoot(trustRoot.ToString());
            // The return URL must fall under the trust root. Scheme and port were copied just
            // above, so an https page or a non-default port does not fail this check.
            if (!newTrustRoot.ValidateUrl(returnTo.ToString()))
            {
                throw new UntrustedReturnUrl(
                    new NameValueCollection(), returnTo.Uri,
                    trustRoot.ToString());
            }

            // checkid_setup lets the provider interact with the user before answering.
            Uri url = request.CreateRedirect(
                trustRoot.ToString(),
                returnTo.Uri,
                AuthRequest.Mode.checkid_setup);

            page.Response.Redirect(url.AbsoluteUri);
        }

        public override Uri NormalizeUri(string uriStr)
        {
            return UriUtil.NormalizeUri(uriStr);
        }
        
        private UriBuilder GetResolvedTrustRoot(string trustRoot, Page page)
        {
            bool foundWildcard = false;
            string expandedTrustRoot = Regex.Replace(
                trustRoot,
                @"^(\w+://)\*\.",
                delegate(Match m) { foundWildcard = true; return m.Groups[1].Value; });

            UriBuilder trustRootUrl = new UriBuilder(
                new Uri(page.Request.Url, page.ResolveUrl(expandedTrustRoot)));

            if (foundWildcard)
            {
                trustRootUrl.Host = "*." + trustRootUrl.Host;
            }

            // Test for valid trust root
            new TrustRoot(trustRootUrl.ToString());

            return trustRootUrl;
        }
	}
}
