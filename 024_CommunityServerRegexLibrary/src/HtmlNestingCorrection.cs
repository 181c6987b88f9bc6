using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// One start, end or self-closing element tag such as "&lt;p class=x&gt;", "&lt;/P&gt;" or
	/// "&lt;br /&gt;". Comments and other markup that does not start with a tag name are left to
	/// the text between matches.
	/// </summary>
	public class HtmlNestingCorrection : System.Text.RegularExpressions.Regex {
		public HtmlNestingCorrection() : base("</?\\w+[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
		}
	}

	/// <summary>
	/// The element name right after "&lt;" or "&lt;/" at the start of a tag.
	/// </summary>
	public class HtmlNestingCorrectionTag : System.Text.RegularExpressions.Regex {
		public HtmlNestingCorrectionTag() : base("(?<=^</?)\\w+", RegexOptions.IgnoreCase) {
		}
	}

	/// <summary>
	/// An element tag split into its parts: "end" is the leading slash of a closing tag, "tag" the
	/// element name, "attributes" the text after the name and "self" the slash of a self-closing
	/// tag.
	/// </summary>
	public class HtmlScrubber : System.Text.RegularExpressions.Regex {
		public HtmlScrubber() : base("<(?<end>/)?(?<tag>\\w+)(?<attributes>[^>]*?)(?<self>/)?>", RegexOptions.IgnoreCase | RegexOptions.Singleline) {
		}
	}
}
