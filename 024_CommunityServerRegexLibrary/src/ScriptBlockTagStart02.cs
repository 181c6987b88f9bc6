/*
 * Matches the start of a WebService directive, with optional whitespace after the at sign; the
 * inline (?i) ignores case despite RegexOptions.None.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary{
	public class ScriptBlockTagStart02 : System.Text.RegularExpressions.Regex {
		public ScriptBlockTagStart02() : base("(?i)<%@\\s*WebService", System.Text.RegularExpressions.RegexOptions.None) {
		}
	}
}
