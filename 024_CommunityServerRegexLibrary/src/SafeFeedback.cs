/*
 * Matches http, ftp or https URLs, ignoring case. The unescaped dot after the first word run
 * matches any character.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary{
	public class SafeFeedback : System.Text.RegularExpressions.Regex {
		public SafeFeedback() : base("(http|ftp|https):\\/\\/[\\w]+(.[\\w]+)([\\w\\-\\.,@?^=%&amp;:/~\\+#]*[\\w\\-\\@?^=%&amp;/~\\+#])", System.Text.RegularExpressions.RegexOptions.IgnoreCase) {
		}
	}
}
