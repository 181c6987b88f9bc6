/*
 * Wraps a fixed pattern in a reusable Regex subclass that reads a Page directive's Language value.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// Custom Regex class
    /// </summary>
    public class SourceLanguage01 : System.Text.RegularExpressions.Regex {
        
        /// <summary>
        /// For &lt;%@ Page Language="C#" %&gt;, the group lang captures C#.
        /// </summary>
        public SourceLanguage01()
            : base("(?i)<%@\\s*Page\\s*.*Language\\s*=\\s*\"(?<lang>[^\"]+)\"", System.Text.RegularExpressions.RegexOptions.None) {
        }
    }
}
