/*
 * Matches a self-closing trust tag with a double-quoted level attribute, ignoring case; at least
 * one space must come before level and before />.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;
    public class FindTrustLevel : Regex {
        public FindTrustLevel()
            : base("<trust +level=\"[^\"]*\" +/>", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
        }
    }
}
