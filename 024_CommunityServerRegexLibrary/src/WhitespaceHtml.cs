/*
 * Matches tags whose names don't start with img, object, embed, applet or iframe, plus the nbsp,
 * tab, newline and space entities.
 */
namespace CommunityServer.RegexLibrary {
	public class WhitespaceHtml : System.Text.RegularExpressions.Regex {
		public WhitespaceHtml()
			: base("(?:\\</?(?!img|object|embed|applet|iframe)[^\\>]*\\>|\\&(?:\\#160|nbsp|\\#09|\\#10|\\#32)\\;)",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline) {
		}
	}
}
