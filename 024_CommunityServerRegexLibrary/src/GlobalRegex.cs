/*
 * Each class is a Regex whose constructor fixes one pattern, matched case-insensitively with
 * Singleline, so callers just instantiate it and match.
 */
namespace CommunityServer.RegexLibrary {
    using System.Text.RegularExpressions;

    public class GoFishFileViewerId : System.Text.RegularExpressions.Regex {
        
        /// <summary>
        /// Group 1 takes the digits and hyphens after "gfid=", and may be empty.
        /// </summary>
        public GoFishFileViewerId()
            : base("gfid=([\\d\\-]*)", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline)) {
        }
    }

    public class GoogleVideoFileViewer : System.Text.RegularExpressions.Regex {
        
        /// <summary>
        /// Group 1 takes the text after "docid=" or "docid/", up to the next '&amp;'.
        /// </summary>
        public GoogleVideoFileViewer()
            : base("docid[=/]([^&]*)", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline)) {
        }
    }

    public class JavascriptScriptTag : System.Text.RegularExpressions.Regex {
        
        /// <summary>
        /// The body is optional, so an unclosed tag still matches with "text" empty. The lazy
        /// "text" group stops at the first "&lt;/script&gt;", and Singleline lets it span line
        /// breaks.
        /// </summary>
        public JavascriptScriptTag()
            : base("<script(?<attributes>[^>]*)>(?:(?<text>.*?)</script>)?", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline)) {
        }
    }
}
