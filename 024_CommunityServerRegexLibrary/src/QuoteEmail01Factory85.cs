/*
 * Creates a new QuoteEmail01Runner85 whenever the regex engine asks for a runner.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Text.RegularExpressions;

    internal class QuoteEmail01Factory85 : RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new RegexLibrary.QuoteEmail01Runner85();
        }
    }

}
