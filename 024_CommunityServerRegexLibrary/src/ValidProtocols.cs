using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    /// <summary>
    /// Matches input that starts with http:, https: or /
    /// </summary>
    public class ValidProtocols:Regex
    {
        public ValidProtocols()
        {
            pattern="^(?:https?:|/)";
            roptions = RegexOptions.IgnoreCase;
            factory=new ValidProtocolsFactory15();
            capsize=1;
            InitializeReferences();
        }
    }
}
