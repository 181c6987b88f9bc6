/*
 * Hands the regex runtime a new WhitespaceRunner12 each time CreateInstance is called.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class WhitespaceFactory12:RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new WhitespaceRunner12();
        }
    }
}
