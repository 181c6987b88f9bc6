/*
 * Matches a case-insensitive [collapse id="…"] tag with no title, capturing the id, which may be
 * empty, in group 1.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class Collapse02 : System.Text.RegularExpressions.Regex
    {
        public Collapse02()
            : base("\\[collapse(?:\\s*)id=\"((\\d+_\\d+)*?)\"\\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
        {
        }
    }

}
