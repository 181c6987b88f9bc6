/*
 * Case-insensitive regex whose group 1 holds the "key=" value up to the next & or ?.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class ClipShackFileViewerId : Regex
    {
        public ClipShackFileViewerId()
            : base("key=([^&?]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase)
        {
        }
    }
}
