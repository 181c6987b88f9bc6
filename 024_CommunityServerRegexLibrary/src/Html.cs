/*
 * Fills in the Regex base fields (pattern, case-insensitive options, runner factory and one
 * capture slot), then calls InitializeReferences so matching uses HtmlFactory13's runners.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    /// <summary>
    /// Matches HTML tags and &amp;nbsp; entities
    /// </summary>
    public class Html:Regex
    {
        public Html()
        {
            pattern="<[^>]+>|\\&nbsp\\;";
            roptions = RegexOptions.Singleline|RegexOptions.IgnoreCase;
            factory=new HtmlFactory13();
            capsize=1;
            InitializeReferences();
        }
    }
}
