/*
 * Runs the regex runner classes whose character classes contain \w or \W against real inputs. Each
 * test checks a match, replacement or full-input test the way the platform's callers use them.
 */
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;
using Xunit;

namespace Tests.RegexLibrary
{
    // Runners whose character classes holding \w or \W were empty strings (every call threw).
    public class MendedRunnerTests
    {
        [Fact]
        public void WhitespaceMatchesEachCharacterOutsideWordsAndEntities()
        {
            // Space, hyphen and tab become underscores, while the "&d;" entity and the "#" are
            // left as they are.
            Assert.Equal("a_b_c&d;e#f_g", new Whitespace().Replace("a b-c&d;e#f\tg", "_"));
        }

        [Fact]
        public void QuoteEmail01FindsLongDateReplyHeader()
        {
            string header = "On Monday, January 5, 2009 at 10:15 AM, John Smith <john@x.org> wrote";
            // The match is only the header line: the quoted line before it and the trailing colon
            // are not part of the value.
            Assert.Equal(header, new QuoteEmail01().Match("> old\n" + header + ":\n").Value);
        }

        [Fact]
        public void TrackbackRdfBlockGivesPingUrlOfThePost()
        {
            // As the trackback sender reads a page: the rdf element naming the post holds its ping URL.
            string page = "<html><!-- <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n"
                + "<rdf:Description dc:identifier=\"http://blog/post/1\" trackback:ping=\"http://blog/tb/1\" /></rdf:RDF> --></html>";
            string ping = null;
            // The code walks every rdf block on the page and keeps the one that names the post.
            // From that block, TrackbackPing's group 1 gives the ping URL.
            for (Match m = new TrackbackRdf().Match(page); m.Success; m = m.NextMatch())
                if (m.Value.IndexOf("http://blog/post/1") > 0)
                    ping = new TrackbackPing().Match(m.Value).Result("$1");
            Assert.Equal("http://blog/tb/1", ping);
        }

        [Fact]
        public void WidgetObjectValidatorsAcceptOnlyTheirOwnHosts()
        {
            string spring = "  <object width=\"400\" data=\"http://downloads.thespringbox.com/w.swf\"><param name=\"movie\" value=\"x\"/></object>\n";
            Assert.True(new SpringWidgets().IsMatch(spring));
            // The pattern must match the whole input, so any markup after the object element makes
            // the string fail.
            Assert.False(new SpringWidgets().IsMatch(spring + "<b>x</b>"));
            string box = "<object width=\"300\"><param name=\"movie\" value=\"http://widgetserver.com/w.swf\"/> <param name=\"wmode\" value=\"transparent\"/>"
                + "<embed src=\"http://widgetserver.com/w.swf\" type=\"application/x-shockwave-flash\"/></object>";
            Assert.True(new WidgetBoxObject().IsMatch(box));
            // Pointing the movie param at another host makes the object fail, even though the
            // embed src still names widgetserver.com.
            Assert.False(new WidgetBoxObject().IsMatch(box.Replace("value=\"http://widgetserver.com", "value=\"http://other.example")));
        }
    }
}
