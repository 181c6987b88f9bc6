/*
 * Case-insensitive regex matching opening or closing br, p, li and blockquote tags, optionally
 * ending in " /".
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class Email02: System.Text.RegularExpressions.Regex {
	    public Email02(): base(@"</?(br|p|li|blockquote)(\s/)?>", System.Text.RegularExpressions.RegexOptions.IgnoreCase) {
        }

    } 
}
