/*
 * Matches each run of one or more plain space characters; tabs and line breaks are not matched.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class SearchSpace : System.Text.RegularExpressions.Regex
    {
        public SearchSpace()
            : base(" {1,}", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }
}
