/*
 * Hands the regex runtime a new ValidProtocolsRunner15 each time CreateInstance is called.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class ValidProtocolsFactory15:RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new ValidProtocolsRunner15();
        }
    }
}
