/*
 * Case-sensitively matches a script start tag containing runat=server, with optional quotes;
 * greedy wildcards extend to the last closing bracket.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary{
	public class ScriptBlockTagStart01 : System.Text.RegularExpressions.Regex {
		public ScriptBlockTagStart01() : base("<script.*runat=\"?server\"?.*>", System.Text.RegularExpressions.RegexOptions.None) {
		}
	}
}
