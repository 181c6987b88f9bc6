/*
 * Matches a case-insensitive [collapse id="…" title="…"] tag; group 1 holds the id (possibly
 * empty), group 3 the title, which may span lines.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class Collapse01 : System.Text.RegularExpressions.Regex
    {
        public Collapse01()
            : base("\\[collapse(?:\\s*)id=\"((\\d+_\\d+)*?)\"(?:\\s*)title=\"((.|\\n)*?)\"\\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
        {
        }
    }

}
