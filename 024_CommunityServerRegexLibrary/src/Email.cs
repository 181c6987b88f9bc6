using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	/// <summary>
	/// A whole e-mail address: word parts joined by '-', '+' or '.', an '@', then a domain of word
	/// parts with at least one dot. Anchored, so IsMatch accepts only the address itself.
	/// </summary>
	public class Email : System.Text.RegularExpressions.Regex {
		public Email() : base("^\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$", RegexOptions.IgnoreCase) {
		}
	}

	/// <summary>
	/// An http, https or ftp URL in text, to be turned into a link; it ends on a character that
	/// may close a URL, so a trailing '.' or ',' stays outside.
	/// </summary>
	public class EmailFormat : System.Text.RegularExpressions.Regex {
		public EmailFormat() : base(@"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&:/~\+#\$]*[\w\-\@?^=%&/~\+#])?", RegexOptions.IgnoreCase) {
		}
	}

	/// <summary>
	/// One line feed.
	/// </summary>
	public class EmailFindLinefeed : System.Text.RegularExpressions.Regex {
		public EmailFindLinefeed() : base(@"\n", RegexOptions.IgnoreCase) {
		}
	}
}
