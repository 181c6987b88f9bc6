/*
 * Defines a Regex subclass that finds image attachment placeholders. The constructor sets the
 * pattern, the options and a factory whose runners interpret the pattern, then finishes with
 * InitializeReferences.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    
    // Matches with PostFormattedBody's own pattern and options through the interpreter.
    internal class PostFormattedBodyRunner5 : InterpretedRegexRunner {
    }
    
    internal class PostFormattedBodyFactory5 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new PostFormattedBodyRunner5();
        }
    }
    
    public class PostFormattedBody : Regex {
        
        public PostFormattedBody() {
            // Group 1 holds any whitespace before the closing bracket and is empty for
            // [imageattachment]; IgnoreCase also accepts [ImageAttachment  ].
            pattern = @"\[imageattachment(\s*)\]";
            roptions = RegexOptions.IgnoreCase;
            factory = new PostFormattedBodyFactory5();
            capsize = 2;
            InitializeReferences();
        }
    }
}
