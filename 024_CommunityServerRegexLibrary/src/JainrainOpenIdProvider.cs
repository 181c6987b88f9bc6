using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class JainrainOpenIdProvider: System.Text.RegularExpressions.Regex {
        public JainrainOpenIdProvider(): base(@"^(\w+://)\*\.", System.Text.RegularExpressions.RegexOptions.None) {
        }

    } 
}
