/*
 * Regex matching runs of dots, pipes and whitespace; the star also lets a match be empty.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class BadExtensionCharacters: System.Text.RegularExpressions.Regex {
        public BadExtensionCharacters(): base(@"[\.|\s|\|]*", System.Text.RegularExpressions.RegexOptions.None) {
        }

    } 
}
