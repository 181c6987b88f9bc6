/*
 * Case-insensitive regex whose group 1 holds the digits after "file/", empty when none follow.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class BlipTvFileViewerPageId : Regex
    {
        public BlipTvFileViewerPageId()
            : base("file/(\\d*)", RegexOptions.IgnoreCase)
        {
        }
    }
}
