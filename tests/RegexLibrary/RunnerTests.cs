/*
 * Runs six precompiled regex classes over sample text and asserts match counts, named and numbered
 * groups, and replacement output. Each assertion builds a fresh instance, and most tests pair
 * inputs that must match with near misses that must not. The tag-link test chains three of the
 * regexes, one feeding the next, to pull tag names out of anchor markup.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;
using Xunit;

namespace Tests.RegexLibrary
{
    // The precompiled regexes whose runners were missing: each matches and captures as its own
    // pattern and options define.
    public class RunnerTests
    {
        [Fact]
        public void BBCodesCaptureCommandOptionAndContents()
        {
            // The input mixes an opening "[B]" with a closing "[/b]", a url option wrapped in
            // &quot; entities, contents that cross a newline, and a trailing "[b]open" that is
            // never closed.
            MatchCollection m = new BBCodes().Matches("[B]bold[/b] [url=&quot;http://x.org&quot;]site[/url] [size=3]big\nline[/size] [b]open");
            // Three matches, so the unclosed "[b]open" yields nothing.
            Assert.Equal(3, m.Count);
            Assert.Equal("B", m[0].Groups["command"].Value);
            Assert.Equal("bold", m[0].Groups["contents"].Value);
            // The params group holds the address without the surrounding &quot; entities.
            Assert.Equal("http://x.org", m[1].Groups["params"].Value);
            // Read by number: group 5 is expected to hold the link text "site".
            Assert.Equal("site", m[1].Groups[5].Value);
            // The contents keep the newline, so the pattern's options must let it span lines.
            Assert.Equal("big\nline", m[2].Groups["contents"].Value);
        }

        [Fact]
        public void ContainsRegexCodeFindsRegexSyntax()
        {
            // A backslash, as in a file path, counts as regex syntax.
            Assert.True(new ContainsRegexCode().IsMatch("c:\\temp"));
            Assert.True(new ContainsRegexCode().IsMatch("a|b"));
            // Parentheses and a comma around plain words are not enough to match.
            Assert.False(new ContainsRegexCode().IsMatch("plain (words), no syntax"));
        }

        [Fact]
        public void TagLinksGiveTheirTextThroughLinkValidAndValue()
        {
            // The steps the blog roller's tag extractor takes over a feed item.
            string text = "<a href=\"/tags/cs\" rel=\"tag\">cs</a> and <a href=\"/x\">x</a>\n<A HREF=\"/tags/net\" REL=\"tag\">.net</A>";
            List<string> tags = new List<string>();
            // The non-tag anchor and the upper-case anchor are matched as well; filtering happens
            // afterwards.
            MatchCollection links = new Link().Matches(text);
            foreach (Match m in links)
                if (new Valid().IsMatch(m.Value))
                    foreach (Match v in new Value().Matches(m.Value))
                        tags.Add(v.Value.Substring(1, v.Value.Length - 5));
            Assert.Equal(3, links.Count);
            // Group 1 of a link match holds the anchor's text.
            Assert.Equal("x", links[1].Groups[1].Value);
            // "x" has no rel="tag", so Valid drops it; ".net" comes from the upper-case anchor, so
            // both steps ignore case.
            Assert.Equal(new[] { "cs", ".net" }, tags);
        }

        [Fact]
        public void PostFormattedBodyReplacesEachImageAttachmentMarker()
        {
            // In a .NET replacement string "$$" stands for one literal "$". The second marker
            // differs in case and has trailing spaces, yet is still replaced.
            string body = new PostFormattedBody().Replace("See [imageattachment] and [ImageAttachment  ].", "<img src=\"a$$b.png\" />");
            Assert.Equal("See <img src=\"a$b.png\" /> and <img src=\"a$b.png\" />.", body);
        }

        [Fact]
        public void QuoteEmail02FindsReplyHeaderPlainOrEscaped()
        {
            string body = "Thanks!\n\nOn Mon, 1/2/03 9:05 PM, Some Sender wrote:\n> hi";
            // The match starts at the header line, not at the start of the body.
            Assert.Equal(body.IndexOf("On Mon"), new QuoteEmail02().Match(body).Index);
            string html = "On 2008-05-21, &quot;Jane Doe&quot; &lt;jane@x.org&gt; wrote";
            // The HTML-escaped form, with &quot; and &lt;/&gt; entities, is matched end to end.
            Assert.Equal(html, new QuoteEmail02().Match(html).Value);
            // A header with no date and no comma before the name does not match.
            Assert.False(new QuoteEmail02().IsMatch("On Monday Jane wrote"));
        }

        [Fact]
        public void WidgetBoxScriptAcceptsOnlyTheWidgetSnippet()
        {
            string snippet = "<script type=\"text/javascript\" src=\"http://widgetserver.com/syndication/subscriber/InsertWidget.js\"></script>\n"
                + "<noscript>Get the <a href=\"http://www.widgetbox.com/widget/x\">widget</a></noscript>";
            Assert.True(new WidgetBoxScript().IsMatch(snippet));
            // Any extra markup after the snippet makes it fail, so the pattern must cover the
            // whole input.
            Assert.False(new WidgetBoxScript().IsMatch(snippet + "<b>more</b>"));
        }
    }
}
