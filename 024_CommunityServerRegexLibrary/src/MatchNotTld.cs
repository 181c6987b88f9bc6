using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    /// <summary>
    /// Matches a dotted host name at the end of the input
    /// </summary>
    public class MatchNotTld:Regex
    {
        public MatchNotTld()
        {
            pattern="[_a-zA-Z0-9-]+(\\.[_a-zA-Z0-9-]+)+$";
            roptions = RegexOptions.IgnoreCase;
            factory = new MatchNotTldFactory11();
            capsize=2;
            InitializeReferences();
        }
    }
}
