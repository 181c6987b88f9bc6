using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    public class Collapse03 : System.Text.RegularExpressions.Regex
    {
        /// <summary>
        /// The closing [/collapse] tag, in any case.
        /// </summary>
        public Collapse03()
            : base("\\[/collapse\\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
        {
        }
    }

}
