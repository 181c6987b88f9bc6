using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// One character of a search term that is neither a word character nor whitespace.
	/// </summary>
	public class CleanSearchTermsW : System.Text.RegularExpressions.Regex {
		public CleanSearchTermsW() : base("[^\\w\\s]", RegexOptions.None) {
		}
	}

	/// <summary>
	/// The word "or" between two terms, with the whitespace around it, in any case.
	/// </summary>
	public class CleanSearchTermsOR : System.Text.RegularExpressions.Regex {
		public CleanSearchTermsOR() : base("\\s+or\\s+", RegexOptions.IgnoreCase) {
		}
	}

	/// <summary>
	/// The word "and" between two terms, with the whitespace around it, in any case.
	/// </summary>
	public class CleanSearchTermsAND : System.Text.RegularExpressions.Regex {
		public CleanSearchTermsAND() : base("\\s+and\\s+", RegexOptions.IgnoreCase) {
		}
	}
}
