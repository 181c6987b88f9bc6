namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;

    public class ContainsRegexCode : Regex {
        public ContainsRegexCode() {
            // One match of any listed character, including backslash, means the text contains
            // regex syntax.
            pattern = "[\\\\\\[\\^\\*\\{\\.\\#\\?\\+\\$\\|]";
            roptions = RegexOptions.Singleline;
            factory = new ContainsRegexCodeFactory29();
            // Only the whole-match group exists; the pattern defines no capture groups.
            capsize = 1;
            InitializeReferences();
        }
    }
}
