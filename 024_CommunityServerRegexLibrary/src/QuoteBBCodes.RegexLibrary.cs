/*
 * Matches a case-insensitive [quote] tag, optionally with user= in plain or entity-encoded quotes,
 * capturing user and the shortest contents across lines.
 */
namespace CommunityServer.RegexLibrary
{
using System.Text.RegularExpressions;

public class QuoteBBCodes : Regex {
    public QuoteBBCodes() : base(
        "\\[quote\\s*(?:user=(?:\\\"|&quot;|&#34;)(?<user>[^\\]]*?)(?:\\\"|&quot;|&#34;)\\s*)?" +
        "\\](?<contents>.*?)\\[/quote\\s*\\]",
        RegexOptions.IgnoreCase | RegexOptions.Singleline) {
    }
}
}
