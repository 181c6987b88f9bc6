/*
 * Hooks the reporting module into a test HttpApplication and raises its EndRequest handlers
 * directly, once per simulated request. It then reads the module's static page-view and visitor
 * tables by reflection. Counts are compared with values read before the requests, because those
 * tables outlive a single test.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web;
using CommunityServer.Reporting;
using Tests.Core;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// Reporting (025): the reporting HTTP module counts the page views and visits of each finished
    /// request, to be saved by the scheduled jobs (their save needs SQL Server).
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class ReportingTests
    {
        /// <summary>An application whose EndRequest is raised as the request pipeline raises it.</summary>
        private sealed class EndingApplication : HttpApplication
        {
            public void EndRequestNow()
            {
                // HttpApplication stores its EndRequest handlers in its protected Events list
                // under the private static key EndRequestEvent. Fetching that key and invoking the
                // handler runs the module's end-of-request code without a pipeline.
                object key = typeof(HttpApplication).GetField("EndRequestEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ((EventHandler)Events[key])(this, EventArgs.Empty);
            }
        }

        private static int Count(Type counter, string field, string key)
        {
            // The named field is a private static Hashtable on the counter type. It is read under
            // its SyncRoot lock.
            Hashtable table = (Hashtable)counter.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (table.SyncRoot)
            {
                object entry = table[key];
                if (entry == null)
                    return 0;
                // The visitor table holds Visitor entries and the page-view table holds
                // PageViewResult entries. A key that has not been seen counts as 0.
                return entry is Visitor ? ((Visitor)entry).PageHitCount : ((PageViewResult)entry).PageHitCount;
            }
        }

        [Fact]
        public void FinishedPageRequestsAreCountedOutsideTheControlPanel()
        {
            using (CoreSite site = new CoreSite())
            {
                // The controlpanel location lets the module tell control panel requests from other
                // pages.
                File.WriteAllText(Path.Combine(site.Root, "SiteUrls.config"),
                    "<SiteUrls><transformers /><locations><location name=\"common\" path=\"/\"><url name=\"home\" path=\"default.aspx\" /></location>" +
                    "<location name=\"controlpanel\" path=\"/controlpanel/\" /></locations></SiteUrls>");
                // Instance() loads this SiteUrls file before the module handles any request.
                CommunityServer.Components.SiteUrls.Instance();

                EndingApplication app = new EndingApplication();
                new ReportingHttpModule().Init(app);

                // Baselines are taken first, because earlier tests may already have added to the
                // same static tables.
                int pageViews = Count(typeof(PageViews), "pageViewList", "/forums/report.aspx");
                int panelViews = Count(typeof(PageViews), "pageViewList", "/controlpanel/report.aspx");
                int visits = Count(typeof(Visitors), "visitorList", "127.0.0.1");

                // The mixed-case path is expected to be counted under the lower-case key
                // "/forums/report.aspx".
                PageRequest.Start(site, "/Forums/Report.aspx");
                app.EndRequestNow();
                // Ending the same request twice counts two views and two visits.
                app.EndRequestNow();
                PageRequest.Start(site, "/controlpanel/report.aspx");
                app.EndRequestNow();
                PageRequest.Start(site, "/style.css");
                app.EndRequestNow();

                // Urls differing only in case share one counter; control panel pages and other files count for nothing.
                Assert.Equal(pageViews + 2, Count(typeof(PageViews), "pageViewList", "/forums/report.aspx"));
                Assert.Equal(panelViews, Count(typeof(PageViews), "pageViewList", "/controlpanel/report.aspx"));
                Assert.Equal(visits + 2, Count(typeof(Visitors), "visitorList", "127.0.0.1"));
            }
        }
    }
}
