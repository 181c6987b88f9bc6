/*
 * Case-insensitive regex matching either a tag start, with its name in group 1 and any attributes,
 * or a bare > or />.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class Email03: System.Text.RegularExpressions.Regex {
        public Email03(): base(@"</?(\w+)(\s*\w*\s*=\s*(""[^""]*""|'[^']'|[^>]*))*|/?>", System.Text.RegularExpressions.RegexOptions.IgnoreCase) {
        }

    } 
}
