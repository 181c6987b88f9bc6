/*
 * Builds a Regex that matches any single regex metacharacter; its constructor fills the base class
 * fields, and the factory supplies the interpreted runner that does the matching.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;

    // Matches with ContainsRegexCode's own pattern and options through the interpreter.
    internal class ContainsRegexCodeRunner29 : InterpretedRegexRunner {
    }

    internal class ContainsRegexCodeFactory29 : RegexRunnerFactory {

        protected override RegexRunner CreateInstance() {
            return new ContainsRegexCodeRunner29();
        }
    }

    public class ContainsRegexCode : Regex {
        public ContainsRegexCode() {
            // Eleven characters: backslash, [, ^, *, {, ., #, ?, +, $ and |.
            pattern = "[\\\\\\[\\^\\*\\{\\.\\#\\?\\+\\$\\|]";
            roptions = RegexOptions.Singleline;
            factory = new ContainsRegexCodeFactory29();
            // Only group 0, the whole match, because the pattern has no groups.
            capsize = 1;
            InitializeReferences();
        }
    }
}
