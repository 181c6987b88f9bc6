namespace CommunityServer.RegexLibrary
{
using System.Text.RegularExpressions;

public class WWWStatus : Regex {
    public WWWStatus() : base("^https?://www\\.", RegexOptions.IgnoreCase) {
    }
}
}
