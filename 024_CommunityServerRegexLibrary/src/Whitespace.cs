using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    /// <summary>
    /// Matches a character that is not a word character, '&amp;', ';' or '#'
    /// </summary>
    public class Whitespace:Regex
    {
        public Whitespace()
        {
            pattern="[^\\w&;#]";
            roptions = RegexOptions.Singleline;
            factory=new WhitespaceFactory12();
            capsize=1;
            InitializeReferences();
        }
    }
}
