/*
 * Runs regex classes that the platform calls by name and checks each against the way its callers
 * use it. The uses covered are name cleaning, e-mail checks, tag walking, collapse-tag rewriting
 * and reading screencast embed code.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;
using Xunit;

namespace Tests.RegexLibrary
{
    // Regex classes that the platform's callers name and that were written from those callers.
    public class PatternTests
    {
        [Fact]
        public void NamesLoseInvalidCharactersAndRunsOfSpaces()
        {
            // The wiki page key and post name rule: invalid characters to spaces, runs collapsed.
            Assert.Equal("my page", new Spacer().Replace(new NameInvalidChars().Replace("My--Page!", " "), " ").Trim().ToLower());
            // SpacerSingleLine also collapses the line break and its neighbouring spaces, so "2"
            // ends up one space after "notes".
            Assert.Equal("release notes 2", new SpacerSingleLine().Replace(new NameInvalidChars().Replace("Release  Notes!\r\n2", " "), " ").Trim().ToLower());
        }

        [Fact]
        public void EmailAcceptsOnlyAWholeAddress()
        {
            Assert.True(new Email().IsMatch("jane.doe+cs@mail.example.org"));
            // A host with no dot is refused, and so is any text after the address, because the
            // whole input must be the address.
            Assert.False(new Email().IsMatch("jane@localhost"));
            Assert.False(new Email().IsMatch("jane@example.org and more"));
        }

        [Fact]
        public void NestingCorrectionFindsElementTagsAndTheirNames()
        {
            // The nesting module walks tags with Match(html, start) and lower-cases each name.
            string html = "<P class=\"x\">a<br/><!-- c --> b</p>";
            List<string> tags = new List<string>();
            // The loop restarts each search at the end of the previous match and stops when Match
            // returns an empty value. The comment is skipped, and tag names keep their original
            // case.
            for (Match m = new HtmlNestingCorrection().Match(html); m.Value != ""; m = new HtmlNestingCorrection().Match(html, m.Index + m.Length))
                tags.Add(m.Value + "=" + new HtmlNestingCorrectionTag().Match(m.Value).Value);
            Assert.Equal(new[] { "<P class=\"x\">=P", "<br/>=br", "</p>=p" }, tags);
        }

        [Fact]
        public void CollapseTagsBecomeExpanderMarkup()
        {
            // The forum collapse module's three replacements, after it has numbered the tags.
            string body = "[collapse id=\"7_1\" title=\"More\"]a[/collapse][collapse id=\"7_2\"]b[/COLLAPSE]";
            // Collapse01 handles opening tags with a title, using group 1 for the id and group 3
            // for the title.
            body = new Collapse01().Replace(body, "<d $1 $3>");
            // Collapse02 then handles opening tags without a title, using group 1 for the id.
            body = new Collapse02().Replace(body, "<d $1>");
            // Collapse03 replaces closing tags regardless of case, so "[/COLLAPSE]" is replaced as
            // well.
            Assert.Equal("<d 7_1 More>a</d><d 7_2>b</d>", new Collapse03().Replace(body, "</d>"));
        }

        [Fact]
        public void ScreencastPageGivesEmbedCodeAndThumbnail()
        {
            string page = "<p>Embed:</p><textarea>&lt;object width=&quot;640&quot; height=&quot;480&quot;&gt;&lt;param name=&quot;flashvars&quot; "
                + "value=&quot;thumb=http://s/t.jpg&amp;amp;w=1&quot; /&gt;&lt;/object&gt;</textarea>";
            Match match = new ScreencastEmbedCode().Match(page);
            // Group 1 is the HTML-escaped content of the textarea. One HtmlDecode turns it into
            // object markup, and "&amp;amp;" becomes "&amp;", so the thumbnail URL ends before the
            // next parameter.
            string embed = WebUtility.HtmlDecode(match.Groups[1].Value);
            Assert.StartsWith("<object", embed);
            Assert.Equal("640", new ScreencastWidthHeight().Match(embed).Groups[1].Value);
            // Group 1 of the thumbnail pattern is the thumb value inside flashvars, stopping at
            // the "&amp;" that follows it.
            Assert.Equal("http://s/t.jpg", new ScreencastThumbnailUrl().Match(embed).Groups[1].Value);
        }
    }
}
