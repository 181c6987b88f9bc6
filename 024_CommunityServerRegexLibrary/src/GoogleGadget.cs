/*
 * Matches a whole string that is one script tag sourced from http gmodules.com, with only non-word
 * characters around it.
 */
namespace CommunityServer.RegexLibrary {
	public class GoogleGadget : System.Text.RegularExpressions.Regex {
		public GoogleGadget()
			: base("^\\W*<script\\W*src=\"http://(?:www\\.)?gmodules\\.com/[^\"]*\"[^>]*>\\W*</script>\\W*$",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline) {
		}
	}
}
