using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using CommunityServer.OpenId;
using Tests.Core;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// OpenID login (021 over the Janrain OpenID stand-in): the user's identity page names its OpenID
    /// server; the site sends the browser there and believes the answer once the server confirms it.
    /// A listener on 127.0.0.1 plays the identity page (/ann) and the server (/server), which confirms
    /// answers signed "good".
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class OpenIdTests : IDisposable
    {
        /// <summary>
        /// The listener serves both the identity page and the OpenID server for every test in the
        /// class. It is closed in Dispose.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;

        public OpenIdTests()
        {
            // Binding port 0 makes the system choose a free loopback port. The probe then releases
            // it so the HttpListener prefix can use that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // The serving thread is a background thread, so it cannot keep the test process alive
            // after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the serving loop.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string answer;
                // The identity page names its server by the relative href "/server". The consumer
                // resolves it against the identity URL, which is why the redirect in the first
                // test starts with baseUrl + "server?".
                if (context.Request.Url.AbsolutePath == "/ann")
                    answer = "<html><head><link rel=\"openid.server\" href=\"/server\" /></head><body>Ann</body></html>";
                else
                {
                    // Any other path is handled as the server. It reads the posted form body and
                    // answers in key:value form, saying valid only for check_authentication
                    // requests signed "good".
                    NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                    answer = form["openid.mode"] == "check_authentication" && form["openid.sig"] == "good" ? "is_valid:true\n" : "is_valid:false\n";
                }
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>A page of the site running the action at its Load, as a request for path?query.</summary>
        private sealed class SitePage : Page
        {
            private readonly Action<Page> load;
            /// <summary>
            /// The page gets an app-relative path so it runs as ~/login.aspx under the site root.
            /// </summary>
            public SitePage(Action<Page> load) { this.load = load; AppRelativeVirtualPath = "~/login.aspx"; }
            protected override void OnLoad(EventArgs e) { load(this); }
        }

        private static HttpContext RunPage(CoreSite site, string query, Action<Page> load)
        {
            // PageRequest.Start makes the request HttpContext.Current before the page runs, so the
            // provider reads the query and writes the redirect on that context.
            HttpContext context = PageRequest.Start(site, "/login.aspx", query);
            new SitePage(load).ProcessRequest(context);
            return context;
        }

        /// <summary>The server's answer for the redirect it got, signed with sig.</summary>
        private static string ServerAnswer(string redirect, string sig)
        {
            NameValueCollection request = HttpUtility.ParseQueryString(new Uri(redirect).Query);
            string returnTo = request["openid.return_to"];
            // The answer repeats the query of return_to, so ReturnUrl and the site's nonce come
            // back. It adds an id_res assertion for the same identity and return_to, with a signed
            // list and the given sig.
            return new Uri(returnTo).Query.TrimStart('?') +
                "&openid.mode=id_res&openid.identity=" + HttpUtility.UrlEncode(request["openid.identity"]) +
                "&openid.return_to=" + HttpUtility.UrlEncode(returnTo) +
                "&openid.signed=mode,identity,return_to&openid.sig=" + sig;
        }

        private string BeginLogin(CoreSite site, JanrainOpenIdProvider provider)
        {
            HttpContext context = RunPage(site, "ReturnUrl=%2Fforums%2F&nonce=stale",
                page => provider.PerformLogin(baseUrl.Substring("http://".Length) + "ann", page, new[] { "email" }, new[] { "nickname" }));
            return context.Response.RedirectLocation;
        }

        [Fact]
        public void UserLogsInWithTheOpenIdHisServerConfirms()
        {
            using (CoreSite site = new CoreSite())
            {
                JanrainOpenIdProvider provider = new JanrainOpenIdProvider();
                string redirect = BeginLogin(site, provider);

                Assert.StartsWith(baseUrl + "server?", redirect);
                NameValueCollection request = HttpUtility.ParseQueryString(new Uri(redirect).Query);
                Assert.Equal("checkid_setup", request["openid.mode"]);
                Assert.Equal(baseUrl + "ann", request["openid.identity"]);
                // The trust root is the site's own host with no port, compared as a Uri so that a
                // trailing slash or casing does not matter.
                Assert.Equal(new Uri("http://127.0.0.1/"), new Uri(request["openid.trust_root"]));
                Assert.Equal("email", request["openid.sreg.required"]);
                NameValueCollection returnArgs = HttpUtility.ParseQueryString(new Uri(request["openid.return_to"]).Query);
                Assert.Equal("/forums/", returnArgs["ReturnUrl"]);
                // The nonce in return_to is one the site generated, not the "stale" value from the
                // incoming request.
                Assert.NotEqual("stale", returnArgs["nonce"]);

                Uri identity = null;
                // CompleteConsumption returns the identity URL once the server confirms the
                // signature through check_authentication.
                RunPage(site, ServerAnswer(redirect, "good"), page => identity = provider.CompleteConsumption(page));
                Assert.Equal(new Uri(baseUrl + "ann"), identity);
            }
        }

        [Fact]
        public void AnswersTheServerDoesNotConfirmOrRepeatsAreRefused()
        {
            using (CoreSite site = new CoreSite())
            {
                JanrainOpenIdProvider provider = new JanrainOpenIdProvider();
                Exception refused = null;
                // With sig "forged" the server answers is_valid:false, and CompleteConsumption
                // throws instead of returning an identity.
                RunPage(site, ServerAnswer(BeginLogin(site, provider), "forged"), page =>
                    refused = Record.Exception(() => provider.CompleteConsumption(page)));
                Assert.Contains("did not confirm its signature", refused.Message);

                string answer = ServerAnswer(BeginLogin(site, provider), "good");
                RunPage(site, answer, page => provider.CompleteConsumption(page));
                // Replaying an answer that has already completed a login is refused, because the
                // first completion used up the login begun by that redirect.
                RunPage(site, answer, page => refused = Record.Exception(() => provider.CompleteConsumption(page)));
                Assert.Contains("no login begun here", refused.Message);
            }
        }
    }
}
