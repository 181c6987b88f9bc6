/*
 * Hands the regex runtime a new HtmlRunner13 each time CreateInstance is called.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class HtmlFactory13:RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new HtmlRunner13();
        }
    }
}
