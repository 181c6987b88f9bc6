/*
 * Hands the regex runtime a new MatchNotTldRunner11 each time CreateInstance is called.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class MatchNotTldFactory11:RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new MatchNotTldRunner11();
        }
    }
}
