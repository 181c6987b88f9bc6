/*
 * Defines a Regex subclass that finds a rel="tag" attribute ending at the tag's closing angle
 * bracket. Its factory gives the base class runners that interpret the pattern.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    
    // Matches with Valid's own pattern and options through the interpreter.
    internal class ValidRunner8 : InterpretedRegexRunner {
    }
    
    internal class ValidFactory8 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new ValidRunner8();
        }
    }
    
    public class Valid : Regex {
        
        public Valid() {
            pattern = @"rel\s*\=\s*""tag"">";
            roptions = ((RegexOptions.Multiline | RegexOptions.IgnoreCase));
            factory = new ValidFactory8();
            // capsize 1 counts only group 0, because the pattern has no capturing group.
            capsize = 1;
            InitializeReferences();
        }
    }
}
