using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// A run of whitespace. Page keys and post names replace each run with one space, so
	/// "My  Page" becomes "My Page".
	/// </summary>
	public class Spacer : System.Text.RegularExpressions.Regex {
		public Spacer() : base("\\s+", RegexOptions.Multiline) {
		}
	}

	/// <summary>
	/// The same whitespace run as Spacer, for subjects read as one line.
	/// </summary>
	public class SpacerSingleLine : System.Text.RegularExpressions.Regex {
		public SpacerSingleLine() : base("\\s+", RegexOptions.Singleline) {
		}
	}

	/// <summary>
	/// One character that is neither a word character nor whitespace. Names replace each with a
	/// space before Spacer collapses the runs, so "My--Page!" gives "My  Page ".
	/// </summary>
	public class NameInvalidChars : System.Text.RegularExpressions.Regex {
		public NameInvalidChars() : base("[^\\w\\s]", RegexOptions.None) {
		}
	}
}
