/*
 * Case-insensitive regex capturing text after "swf/" or "video/" up to &, ? or _; "video/ab_c"
 * yields "ab".
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class DailyMotionViewerId : Regex
    {
        public DailyMotionViewerId()
            : base("(?:swf|video)/([^&?_]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase)
        {
        }
    }
}
