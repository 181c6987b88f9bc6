/*
 * Matches an HTML head block across newlines, ignoring case, and captures the title text in group
 * 1.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class PingbackHeader : System.Text.RegularExpressions.Regex {
		public PingbackHeader()
			: base("<head.*?>.*<title.*?>(.*)</title.*?>.*</head.*?>",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline) {
		}
	}
}
