using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
    public class JsAttribute : System.Text.RegularExpressions.Regex
    {
        /// <summary>
        /// IgnoreCase lets "JavaScript:" match too; Multiline has no effect without anchors.
        /// </summary>
        public JsAttribute()
            : base("javascript:", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }

    public class XmlLineBreak : System.Text.RegularExpressions.Regex
    {
        /// <summary>
        /// Matches hex entities like "&amp;#xA", "&amp;#x0D;" or "&amp;#x2028" with the semicolon
        /// optional; IgnoreCase also accepts "&amp;#XA". Alternation order means "&amp;#x2028" stops
        /// after "20", leaving "28".
        /// </summary>
        public XmlLineBreak()
            : base("&#x([DA9]|20|85|2028|0A|0D)(;)?", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }

    public class FilteredCharacters : System.Text.RegularExpressions.Regex
    {
        /// <summary>
        /// Matches one equals sign, double quote, single quote or whitespace character;
        /// case-sensitive.
        /// </summary>
        public FilteredCharacters()
            : base("\\=|\\\"|\\\'|\\s", System.Text.RegularExpressions.RegexOptions.None)
        {
        }
    }
}
