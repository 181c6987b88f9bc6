/*
 * Runs core services inside a CoreSite: configuration, provider loading, site URLs, resource
 * messages, module events and censorship all come from the site's files. The HTML scrubber,
 * feedback formatter, quote transform, IP network checks, base-36 codes, permission merging and
 * application keys are tested without a site. RecordingModule is named in the site configuration,
 * so the platform loads it and it stores the state of the last category event in a static field
 * that the tests read.
 */
using System;
using System.Net;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Components.HttpHandler;
using CommunityServer.Configuration;
using CommunityServer.IPBanning.Components;
using Xunit;

namespace Tests.Core
{
    /// <summary>Records the category events the platform raises to its modules.</summary>
    public class RecordingModule : ICSModule
    {
        /// <summary>
        /// Static because the platform creates the module from its type name; tests reset it before
        /// raising an event.
        /// </summary>
        public static ObjectState? LastCategoryState;

        public void Init(CSApplication csa, XmlNode node)
        {
            // Only the event's State is kept; the category itself is ignored.
            csa.Category += delegate(PostCategory category, CSEventArgs e) { LastCategoryState = e.State; };
        }
    }

    /// <summary>
    /// Empty subclass that gives a concrete PermissionBase for testing the bit and merge logic.
    /// </summary>
    public class TestPermission : PermissionBase
    {
    }

    [Collection("CoreInfrastructure")]
    public class CoreInfrastructureTests
    {
        [Fact]
        public void ConfigurationIsReadFromTheSiteFile()
        {
            using (new CoreSite())
            {
                CSConfiguration config = CSConfiguration.GetConfig();
                Assert.Equal("en-US", config.DefaultLanguage);
                // The semicolon-separated defaultRoles attribute comes back as a list.
                Assert.Equal(new[] { "Everyone", "Registered Users" }, config.DefaultRoles);
                Assert.Equal(8080, config.ProxyPort);
                Assert.Equal("All", config.RolesConfiguration.Everyone);
                // Moderator is not set in roleConfiguration, so this value comes from a default.
                Assert.Equal("Moderator", config.RolesConfiguration.Moderator);
                // The lookup key is lowercase while the config writes the provider name in mixed
                // case.
                CommunityServer.Provider provider = (CommunityServer.Provider)config.Providers["commondataprovider"];
                // Extra attributes on the provider element are kept in Attributes.
                Assert.Equal("SiteSqlServer", provider.Attributes["connectionStringName"]);
                Assert.Null(config.ApplicationOverride);
            }
        }

        [Fact]
        public void DataProviderThatCannotLoadFailsWithProviderError()
        {
            using (new CoreSite())
            {
                // The configured type names an assembly that cannot be found, so Instance fails
                // with UnKnownProvider.
                CSException e = Assert.Throws<CSException>(() => CommonDataProvider.Instance());
                Assert.Equal(CSExceptionType.UnKnownProvider, e.ExceptionType);
            }
        }

        [Fact]
        public void SiteUrlsAreFormattedFromTheUrlFile()
        {
            using (new CoreSite())
            {
                SiteUrls urls = SiteUrls.Instance();
                Assert.Equal("/default.aspx", urls.Home);
                // The common location path is joined with the url path, and the numeric exception
                // type is filled into {0}.
                Assert.Equal("/msgs/default.aspx?MessageID=" + (int)CSExceptionType.AccessDenied, urls.Message(CSExceptionType.AccessDenied));
                // The space in the user name is encoded as + in the path.
                Assert.Equal("/members/jo+smith/default.aspx", urls.UserProfile("jo smith"));
                Assert.Equal("/Themes/", urls.Locations["themes"]);
                // The navigation section defines one link.
                Assert.Single(urls.MainNavigationLinks);
            }
        }

        [Fact]
        public void MessageOfAnUnknownTypeFallsBackToTheGeneralError()
        {
            using (new CoreSite())
            {
                Message message = ResourceManager.GetMessage(CSExceptionType.AccessDenied);
                Assert.Equal("Error", message.Title);
                Assert.Equal("Hello there", ResourceManager.GetString("Hello"));
                // A missing resource name yields an empty string.
                Assert.Equal(string.Empty, ResourceManager.GetString("Missing"));
            }
        }

        [Fact]
        public void ModulesHearTheEventsRaised()
        {
            using (new CoreSite())
            {
                // Reset first, since the static field keeps its value between tests.
                RecordingModule.LastCategoryState = null;
                CSEvents.CategoryRemoved(new PostCategory());
                // Removing a category reaches modules as a Category event with state Delete.
                Assert.Equal(ObjectState.Delete, RecordingModule.LastCategoryState);
            }
        }

        [Fact]
        public void ScrubberKeepsFormattingAndRemovesScript()
        {
            string html = "<p onclick=\"x()\">Hi <b>there</b><script>alert(1)</script>" +
                          "<a href=\"javascript:alert(1)\">bad</a><a href=\"http://a.example/\">good</a>" +
                          "<span style=\"color: red; behavior: url(x.htc)\">s</span><iframe src=\"http://x/\"></iframe></p>";
            string clean = HtmlScrubber.Clean(html, false, false);
            // Event attributes, the script and iframe elements, the javascript href and the
            // behavior style rule are removed; the anchor keeps its text, and the remaining style
            // is compacted to color:red;.
            Assert.Equal("<p>Hi <b>there</b><a>bad</a><a href=\"http://a.example/\">good</a><span style=\"color:red;\">s</span></p>", clean);
        }

        [Fact]
        public void FeedbackIsEncodedAndItsAddressesLinkedOnce()
        {
            // The URL becomes a nofollow link opening a new window, the angle brackets are
            // encoded, and the newline becomes a break tag.
            Assert.Equal("see <a href=\"http://a.example/x\" rel=\"nofollow\" target=\"_blank\">http://a.example/x</a> &lt;b&gt;<br />ok",
                Formatter.SafeFeedback("see http://a.example/x <b>\nok", true));
            string linked = "<a href=\"http://b.example/\">http://b.example/</a>";
            // With the flag false an existing anchor comes back unchanged.
            Assert.Equal(linked, Formatter.SafeFeedback(linked, false));
        }

        [Fact]
        public void NestedQuotesBecomeNestedBlockquotes()
        {
            // The inner quote has no user attribute, so it gets no name div.
            Assert.Equal("<blockquote class=\"BBQuote\"><div class=\"BBQuoteName\">ann:</div>A<blockquote class=\"BBQuote\">B</blockquote>C</blockquote>",
                Transforms.BBQuoteCodeToHtml("[quote user=\"ann\"]A[quote]B[/quote]C[/quote]"));
        }

        [Fact]
        public void CensoredWordsAreReplacedWholeWordsOnly()
        {
            using (new CoreSite())
            {
                // Matching ignores case (HECK) and takes whole words only, so darnation is
                // untouched; darn has no replace value and becomes one star per letter.
                Assert.Equal("Oh ****, what the h*ck, darnation", Transforms.CensorPost("Oh darn, what the HECK, darnation"));
                // darn is one of the site's censored words; the phrase darned good is accepted.
                Assert.False(Transforms.IsValidCensorText("darn"));
                Assert.True(Transforms.IsValidCensorText("darned good"));
            }
        }

        [Fact]
        public void BannedNetworkCoversItsRangeInItsClass()
        {
            IPNetwork network = new IPNetwork(IPAddress.Parse("192.168.1.10"), IPAddress.Parse("192.168.1.20"));
            // The range runs from last octet 10 to 20, so 15 is inside and 21 is just past the
            // end.
            Assert.True(network.IsAddressInNetwork(IPAddress.Parse("192.168.1.15")));
            Assert.False(network.IsAddressInNetwork(IPAddress.Parse("192.168.1.21")));
            Assert.Equal(NetworkClass.C, IPNetwork.GetNetworkClass(IPAddress.Parse("192.168.1.10")));
            Assert.Equal(NetworkClass.A, IPNetwork.GetNetworkClass(IPAddress.Parse("10.1.2.3")));
            // For a class A address only the first byte is kept as the network part.
            Assert.Equal(new byte[] { 10, 0, 0, 0 }, IPNetwork.GetNetworkBytes(IPAddress.Parse("10.1.2.3")));
        }

        [Fact]
        public void Base36CodesRoundTripAndRejectOtherCharacters()
        {
            // 123456 = 2*36^3 + 23*36^2 + 9*36 + 12, which gives the digits 2, N (23), 9, C (12).
            Assert.Equal("2N9C", Base36.NumberToBase36(123456));
            // Parsing ignores letter case.
            Assert.Equal(123456, Base36.Base36ToNumber("2n9c"));
            // A character outside the base-36 digits makes the result -1.
            Assert.Equal(-1, Base36.Base36ToNumber("2n-9"));
        }

        [Fact]
        public void DeniedBitWinsOverAllowed()
        {
            TestPermission p = new TestPermission();
            p.SetBit(Permission.View, true);
            p.SetBit(Permission.Post, true);
            Assert.True(p.GetBit(Permission.View));

            TestPermission other = new TestPermission();
            other.SetBit(Permission.Post, false);
            // other explicitly denies Post, and the merge clears Post even though p allowed it;
            // View, which other never set, stays allowed.
            p.Merge(other);
            Assert.True(p.GetBit(Permission.View));
            Assert.False(p.GetBit(Permission.Post));
        }

        [Fact]
        public void ApplicationKeysAreMadeFromNames()
        {
            string key;
            // The name is refused, and the suggested key is lowercased, with the space turned into
            // an underscore and the ! dropped.
            Assert.False(Globals.ValidateApplicationKey("My Group!", out key));
            Assert.Equal("my_group", key);
            // Hyphens are accepted in a key.
            Assert.True(Globals.ValidateApplicationKey("my-group", out key));
        }
    }
}
