/*
 * Defines a case-insensitive, multiline Regex for the header a reply puts before quoted email
 * text, in the form "On [day,] month d, year at h:mm [am], name [<address>] wrote", with matching
 * done by the runner its factory supplies.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Text.RegularExpressions;
    public class QuoteEmail01 : Regex
    {
        public QuoteEmail01() 
        {
            pattern = "On(?:\\s\\w+,)?\\s\\w+\\s\\d{1,2},\\s\\d{2,4}(?:,)?\\sat\\s\\d{1,2}:\\d{2}(?:\\s(?:am|pm|AM|PM))?,\\s[\\s\\w]+(?:\\s(?:<|&lt;<a\\shref=\"[\\w:\\./@]+\">)[\\w:\\./@]+(?:>|</a>&gt;))?\\swrote";
            roptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
            factory = new RegexLibrary.QuoteEmail01Factory85();
            capsize = 1;
            InitializeReferences();
        }
    }
}
