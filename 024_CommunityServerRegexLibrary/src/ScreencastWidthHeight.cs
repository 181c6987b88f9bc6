/*
 * Captures the quoted width and height values as groups 1 and 2, matching only when width comes
 * first and one space separates it from height.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
    public class ScreencastWidthHeight : System.Text.RegularExpressions.Regex
    {
        public ScreencastWidthHeight()
            : base(@"width=""([^""]*)"" height=""([^""]*)""", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
        {
        }
    }
}
