/*
 * Captures the digits passed to player.setPostsId(...) in group 1, ignoring case.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class BlipTvFileViewerPostId : System.Text.RegularExpressions.Regex {

		/// <summary>
		/// Unescaped dots match any character, and empty parentheses still match with an empty
		/// capture.
		/// </summary>
		public BlipTvFileViewerPostId()
			: base("player.setPostsId\\((\\d*?)\\)",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline) {
		}
	}
}
