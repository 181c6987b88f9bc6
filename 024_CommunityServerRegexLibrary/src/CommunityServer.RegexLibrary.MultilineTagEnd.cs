/*
 * Wraps a fixed pattern in a reusable Regex subclass that matches the HTML-escaped greater-than
 * entity.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// Custom Regex class
    /// </summary>
    public class MultilineTagEnd : System.Text.RegularExpressions.Regex {
        
        /// <summary>
        /// The (?i) flag makes matching case-insensitive, so &amp;GT; matches too.
        /// </summary>
        public MultilineTagEnd()
            : base("(?i)&gt;", System.Text.RegularExpressions.RegexOptions.None) {
        }
    }
}
