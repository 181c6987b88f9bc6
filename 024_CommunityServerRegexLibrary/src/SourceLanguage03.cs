using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// A language="..." attribute with the whitespace before it, to be removed from a page or
	/// script tag.
	/// </summary>
	public class SourceLanguage03 : System.Text.RegularExpressions.Regex {
		public SourceLanguage03() : base("(?i)\\s*language\\s*=\\s*\"[^\"]*\"", RegexOptions.None) {
		}
	}
}
