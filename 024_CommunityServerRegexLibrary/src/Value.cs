/*
 * Defines a Regex subclass that captures the text before a closing anchor tag. Its factory gives
 * the base class runners that interpret the pattern.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    
    // Matches with Value's own pattern and options through the interpreter.
    internal class ValueRunner7 : InterpretedRegexRunner {
    }
    
    internal class ValueFactory7 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new ValueRunner7();
        }
    }
    
    public class Value : Regex {
        
        public Value() {
            // The greedy .+ runs to the last </a> on a line, so <a>x</a> <a>y</a> gives group 1
            // the text x</a> <a>y.
            pattern = @">(.+)</a>";
            roptions = ((RegexOptions.Multiline | RegexOptions.IgnoreCase));
            factory = new ValueFactory7();
            capsize = 2;
            InitializeReferences();
        }
    }
}
