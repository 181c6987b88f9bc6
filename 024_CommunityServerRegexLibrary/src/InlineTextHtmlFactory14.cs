/*
 * Hands the regex runtime a new InlineTextHtmlRunner14 each time CreateInstance is called.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class InlineTextHtmlFactory14:RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new InlineTextHtmlRunner14();
        }
    }
}
