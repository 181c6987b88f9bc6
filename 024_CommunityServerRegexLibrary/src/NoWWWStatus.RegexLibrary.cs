namespace CommunityServer.RegexLibrary
{
using System.Text.RegularExpressions;

public class NoWWWStatus : Regex {
    public NoWWWStatus() : base("^https?://", RegexOptions.IgnoreCase) {
    }
}
}
