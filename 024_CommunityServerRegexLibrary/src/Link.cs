/*
 * Defines a Regex subclass that finds HTML anchor elements. A factory gives the base class runners
 * that interpret the pattern, and the constructor sets the fields before it calls
 * InitializeReferences.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    
    // Matches with Link's own pattern and options through the interpreter.
    internal class LinkRunner6 : InterpretedRegexRunner {
    }
    
    internal class LinkFactory6 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new LinkRunner6();
        }
    }
    
    public class Link : Regex {
        
        public Link() {
            // The lazy group 1 takes the anchor text, so <a href="x">Home</a> yields Home; the dot
            // never crosses a newline.
            pattern = @"<a[^>]*>(.*?)</a>";
            roptions = ((RegexOptions.Multiline | RegexOptions.IgnoreCase));
            factory = new LinkFactory6();
            capsize = 2;
            InitializeReferences();
        }
    }
}
