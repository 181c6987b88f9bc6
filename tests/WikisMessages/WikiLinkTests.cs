/*
 * Tests how the wiki formatting module renders [[...]] links in a page body. The test runs on a
 * CoreSite whose config adds WikiTestProvider and the wiki URL patterns. A key that names a page
 * of wiki "docs" becomes a link to that page, any other key becomes a link to the add-page form,
 * and rendering for e-mail keeps the text unchanged.
 */
using System;
using System.IO;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using Tests.Core;
using Xunit;
using File = System.IO.File;

namespace Tests.WikisMessages
{
    /// <summary>The wiki store for these tests: wiki 1 "docs" with the pages "home" and "set"; keys match
    /// without regard to case, as in the database; no SQL behind it.</summary>
    public class WikiTestProvider : CommunityServer.Data.WikiSqlDataProvider
    {
        public WikiTestProvider(string databaseOwner, string connectionString) : base(databaseOwner, connectionString) { }

        public override Wiki GetWikiIncludeDisabled(int id) { return id == 1 ? GetWiki("docs") : null; }
        public override Wiki GetWiki(string applicationKey)
        {
            return applicationKey == "docs" ? new Wiki(1, -1, "Docs", "", "docs", true, DateTime.Now) : null;
        }
        public override Page GetPage(int wikiId, string pageKey, bool searchRevisions)
        {
            // Lower-casing lets "Home" find "home". "Set-up" still finds nothing, since only
            // "home" and "set" exist.
            pageKey = pageKey.ToLower();
            // The page id is 5 for "home" and 6 for "set".
            return wikiId == 1 && (pageKey == "home" || pageKey == "set")
                ? new Page(pageKey == "home" ? 5 : 6, 1, 2, -1, pageKey, pageKey, "", "", true, new string[0], DateTime.Now, 0, 0, 1, false, false, 0)
                : null;
        }
    }

    [Collection("CoreInfrastructure")]
    public class WikiLinkTests
    {
        [Fact]
        public void WikiWordsBecomeLinksToExistingOrNewPages()
        {
            using (CoreSite site = new CoreSite())
            {
                File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), CoreSite.Config.Replace("</providers>",
                    "<add name=\"WikiDataProvider\" type=\"Tests.WikisMessages.WikiTestProvider, Tests\" connectionStringName=\"LocalSqlServer\" /></providers>"));
                // In the view URL, {0} is the wiki key and {1} the page key. In the add URL, {1}
                // is the parent page id and {2} the new key, as the expected Parent=7 and
                // Key=Missing%20Page show.
                File.WriteAllText(Path.Combine(site.Root, "SiteUrls.config"), CoreSite.Urls.Replace("</locations>",
                    "<location name=\"wikis\" path=\"/wikis/\"><url name=\"wiki_Page_View\" path=\"{0}/{1}.aspx\" />" +
                    "<url name=\"wiki_AddChildWikiPage_PageKey\" path=\"{0}/add.aspx?Parent={1}&amp;Key={2}\" /></location></locations>"));
                Wikis.Provider = null;
                // The module is set up without arguments. The finally block removes the registered
                // modules and the provider again, so later tests start without them.
                new WikiFormattingModule().Init(null, null);
                try
                {
                    Page page = new Page(7, 1, 2, -1, "Start", "start", "", "", true, new string[0], DateTime.Now, 0, 0, 1, false, false, 0);
                    // "[[ Missing Page | the new one ]]" yields the key "Missing Page" and the
                    // text "the new one", spaces trimmed. "[[Other: Home]]" is left as written.
                    page.FormattedBody = "See [[Home]], [[ Missing Page | the new one ]], [[Set-up]] and [[Other: Home]].";

                    Assert.Equal("See <a class=\"ExistingPageLink\" href=\"/wikis/docs/home.aspx\" title=\"Click to view the page titled: Home\">Home</a>, " +
                        "<a class=\"NewPageLink\" href=\"/wikis/docs/add.aspx?Parent=7&amp;Key=Missing%20Page\" title=\"Click to create new page titled: Missing Page\">the new one</a>, " +
                        "<a class=\"NewPageLink\" href=\"/wikis/docs/add.aspx?Parent=7&amp;Key=Set-up\" title=\"Click to create new page titled: Set-up\">Set-up</a>" +
                        " and [[Other: Home]].", page.RenderedBody(PostTarget.HTML));
                    Assert.Equal(page.FormattedBody, page.RenderedBody(PostTarget.Email));
                }
                finally
                {
                    WikiEvents.ClearCSModules();
                    Wikis.Provider = null;
                }
            }
        }
    }
}
