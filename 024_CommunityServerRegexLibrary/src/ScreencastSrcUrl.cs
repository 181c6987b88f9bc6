/*
 * Captures a double-quoted src attribute value into numbered group 1, ignoring case; an empty
 * value also matches.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;
    public class ScreencastSrcUrl : Regex {
        public ScreencastSrcUrl()
            : base("src=\"([^\"]*)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
        }
    }
}
