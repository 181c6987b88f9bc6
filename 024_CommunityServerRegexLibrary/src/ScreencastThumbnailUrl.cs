/*
 * Captures in group 1 the text after thumb= up to the next ampersand or double quote, so
 * thumb=a.png&w=2 yields a.png.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
    public class ScreencastThumbnailUrl : System.Text.RegularExpressions.Regex
    {
        public ScreencastThumbnailUrl()
            : base(@"thumb=([^&""]*)", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
        {
        }
    }
}
