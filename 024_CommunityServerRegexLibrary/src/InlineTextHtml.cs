using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    /// <summary>
    /// Matches script and style elements together with their content
    /// </summary>
    public class InlineTextHtml:Regex
    {
        public InlineTextHtml()
        {
            pattern="<script[^>]*(?<!/)>.*?</script>|<style[^>]*(?<!/)>.*?</style>";
            roptions = RegexOptions.Singleline|RegexOptions.IgnoreCase;
            factory=new InlineTextHtmlFactory14();
            capsize=1;
            InitializeReferences();
        }
    }
}
