/*
 * Checks the form adapter's rewriting writer inside a CoreSite request whose RawUrl is set to the
 * public address. The form whose action points at the internal profile page is given that address
 * instead, and the form posting to search.aspx keeps its action.
 */
using System.IO;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls.Adapters;
using Tests.Core;
using Xunit;

namespace Tests.Controls
{
    /// <summary>
    /// Shares the non-parallel collection because CoreSite replaces the process-wide
    /// HttpContext.Current and cache.
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class AdapterTests
    {
        [Fact]
        public void FormOnARewrittenUrlPostsBackToTheAddressRequested()
        {
            using (new CoreSite())
            {
                CSContext csContext = CSContext.Create(HttpContext.Current, true);
                // The address the form should post back to, set on the context before any tag is
                // written.
                csContext.RawUrl = "/members/jo/default.aspx";

                StringWriter output = new StringWriter();
                FormAdapter.RewriteFormHtmlTextWriter writer = new FormAdapter.RewriteFormHtmlTextWriter(output);
                writer.WriteBeginTag("form");
                writer.WriteAttribute("action", "user/profile.aspx?UserName=jo", false);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteBeginTag("form");
                writer.WriteAttribute("action", "search.aspx", false);
                writer.Write(HtmlTextWriter.TagRightChar);

                string html = output.ToString();
                Assert.Contains("action=\"/members/jo/default.aspx\"", html);
                Assert.Contains("action=\"search.aspx\"", html);
                // The internal rewritten target must not appear anywhere in the output.
                Assert.DoesNotContain("profile.aspx", html);
            }
        }
    }
}
