/*
 * Each test writes a site whose configuration routes SiteUrls data and URL rewriting through the
 * Pelvonor provider types, and adds the given extendedMappings. It then checks the URLs the site
 * writes and the rewrites of incoming paths.
 */
using System.IO;
using CommunityServer.Components;
using Pelvonor.ExtendedUrlMapping;
using Tests.Core;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// Extended url mapping (098): short paths of SiteUrls.config's extendedMappings stand for the
    /// site's longer locations, in the urls the site writes and the requests it rewrites.
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class ExtendedUrlMappingTests
    {
        private static CoreSite MappedSite(string mappings)
        {
            CoreSite site = new CoreSite();
            // Both provider entries are inserted just before the closing providers tag, so
            // SiteUrls.Instance and UrlReWriteProvider.Instance resolve to the Pelvonor classes.
            File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), CoreSite.Config.Replace("</providers>",
                "<add name=\"SiteUrlsDataProvider\" type=\"Pelvonor.ExtendedUrlMapping.SiteUrlsData, Pelvonor.ExtendedUrlMapping\" />" +
                "<add name=\"UrlReWriteProvider\" type=\"Pelvonor.ExtendedUrlMapping.UrlReWriter, Pelvonor.ExtendedUrlMapping\" /></providers>"));
            // The mappings become an extendedMappings element appended as the last child of
            // SiteUrls.
            File.WriteAllText(Path.Combine(site.Root, "SiteUrls.config"), CoreSite.Urls.Replace("</SiteUrls>",
                "<extendedMappings>" + mappings + "</extendedMappings></SiteUrls>"));
            return site;
        }

        [Fact]
        public void ShortPathsAreWrittenAndRewritten()
        {
            using (CoreSite site = MappedSite("<add path=\"/m\" newPath=\"/members/\" />"))
            {
                // The member profile URL, under /members/, is written with the short /m prefix,
                // while Home lies outside the mapped location and stays unchanged.
                Assert.Equal("/m/jo/default.aspx", SiteUrls.Instance().UserProfile("jo"));
                Assert.Equal("/default.aspx", SiteUrls.Instance().Home);

                // The site's rewrite provider (as the platform's HTTP module gets it) for requests of both forms.
                UrlReWriteProvider rewriter = UrlReWriteProvider.Instance();
                Assert.IsType<UrlReWriter>(rewriter);
                Assert.Equal("/members/user/profile.aspx?UserName=jo", rewriter.GetRewrittenUrl(PageRequest.Start(site, "/m/jo/default.aspx")));
                // Short and long forms of the same profile path rewrite to the same page and
                // query.
                Assert.Equal("/members/user/profile.aspx?UserName=jo", rewriter.GetRewrittenUrl(PageRequest.Start(site, "/members/jo/default.aspx")));
            }
        }

        [Fact]
        public void RootMappingIsTriedOnlyWhenNoStandardUrlMatches()
        {
            using (MappedSite("<add path=\"/\" newPath=\"/members/\" />"))
            {
                UrlReWriter rewriter = new UrlReWriter();
                // With "/" mapped, "/ann/default.aspx" matches no standard URL and is rewritten
                // through the mapping to the members profile. The long form at 240 matches the
                // standard members URL directly.
                Assert.Equal("/members/user/profile.aspx?UserName=ann", rewriter.GetRewrittenUrl("/ann/default.aspx", ""));
                Assert.Equal("/members/user/profile.aspx?UserName=jo", rewriter.GetRewrittenUrl("/members/jo/default.aspx", ""));
            }
        }
    }
}
