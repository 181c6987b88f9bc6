/*
 * Regex matching one character that is not an ASCII letter, digit, underscore or hyphen.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class ForumEmails: System.Text.RegularExpressions.Regex {
        public ForumEmails(): base(@"[^0-9a-zA-Z_-]", System.Text.RegularExpressions.RegexOptions.None) {
        }

    } 
}
