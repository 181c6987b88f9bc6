using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// Finds HTML-encoded less-than signs: &amp;lt;
	/// </summary>
	public class UnHtmlEncodeLT : System.Text.RegularExpressions.Regex {
		public UnHtmlEncodeLT() : base("&lt;", RegexOptions.IgnoreCase) {
		}
	}

	/// <summary>
	/// Finds HTML-encoded greater-than signs: &amp;gt;
	/// </summary>
	public class UnHtmlEncodeGT : System.Text.RegularExpressions.Regex {
		public UnHtmlEncodeGT() : base("&gt;", RegexOptions.IgnoreCase) {
		}
	}
}
