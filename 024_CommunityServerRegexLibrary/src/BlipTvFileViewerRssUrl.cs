/*
 * Captures in group 1 the href of a link tag whose type is application/rss+xml, ignoring case.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class BlipTvFileViewerRssUrl : System.Text.RegularExpressions.Regex {

		/// <summary>
		/// Matches only when type comes before href, both inside the same tag.
		/// </summary>
		public BlipTvFileViewerRssUrl()
			: base("<link[^>]*?type=\"application/rss\\+xml\"[^>]*?href=\"([^\"]*?)\"",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline) {
		}
	}
}
