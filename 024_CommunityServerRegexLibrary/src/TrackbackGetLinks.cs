/*
 * Matches href attributes case-insensitively; group 1 captures the link up to whitespace, quote or
 * '>', skipping fragment, mailto and javascript targets.
 */
namespace CommunityServer.RegexLibrary
{
	using System.Resources;
	using System.Text.RegularExpressions;

	public class TrackbackGetLinks : System.Text.RegularExpressions.Regex {
		public TrackbackGetLinks()
			: base("(?:[hH][rR][eE][fF]\\s*=)(?:[\\s\"']*)(?!#|[Mm]ailto|[lL]ocation.|[jJ]avascript|.*css|.*this\\.)(.*?)(?:[\\s>\"'])", RegexOptions.IgnoreCase) {
		}
	}
}
