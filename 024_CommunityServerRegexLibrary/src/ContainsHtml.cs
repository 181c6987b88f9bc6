/*
 * Matches angle-bracketed tags or character entities like &amp; or &#160;, ignoring case.
 */
namespace CommunityServer.RegexLibrary {
	public class ContainsHtml : System.Text.RegularExpressions.Regex {
		public ContainsHtml()
			: base("(?:\\<[^\\>]*\\>|\\&\\#?[0-9a-zA-Z]*\\;)",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase) {
		}
	}
}
