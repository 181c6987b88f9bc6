/*
 * Puts one named url group on either a double-quoted src value or the text inside [View:...]
 * brackets, ignoring case.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;
    public class PageFilesFindUrls : Regex {
        public PageFilesFindUrls()
            : base("src=\"(?<url>[^\"]*)\"|\\[View:(?<url>[^\\]]*)\\]", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
        }
    }
}
