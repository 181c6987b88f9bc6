using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
    public class ScreencastEmbedCode : System.Text.RegularExpressions.Regex
    {
        /// <summary>
        /// The HTML-encoded embed code shown on a screencast page: an encoded object element up to
        /// its closing tag, or an encoded img tag. Group 1 holds it, still encoded.
        /// </summary>
        public ScreencastEmbedCode()
            : base("(&lt;object.*?&lt;/object&gt;|&lt;img.*?&gt;)", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
        {
        }
    }
}
