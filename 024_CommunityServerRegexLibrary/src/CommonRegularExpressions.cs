using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	/// <summary>
	/// Common regular expressions, each wrapped in its own Regex class so that
	/// the pattern and its options are defined in a single place.
	/// </summary>

	#region QuoteEmail07Regex 
	public class QuoteEmail07 : System.Text.RegularExpressions.Regex
	{
		/// <summary>
		/// Either quote style is accepted around center, and the two need not match; \s allows
		/// exactly one whitespace character.
		/// </summary>
		public QuoteEmail07()
			: base("<hr\\salign=['\"]center['\"]>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline)
		{
		}
	}
	#endregion
	
	#region ExcerptRegex 
	/// <summary>
	/// Group 1 captures the shortest text between the tags; without Singleline, "." skips line
	/// breaks, so an excerpt that spans lines does not match.
	/// </summary>
	public class Excerpt : System.Text.RegularExpressions.Regex
	{
		public Excerpt()
			: base("\\[excerpt\\](.*?)\\[/excerpt\\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
		{
		}
	}
	#endregion
	
	#region TextToParagraphStartRegex 
	/// <summary>
	/// Only a bare &lt;p&gt; matches, not a tag with attributes.
	/// </summary>
	public class TextToParagraphStart : System.Text.RegularExpressions.Regex
	{
		public TextToParagraphStart()
			: base("<p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
		{
		}
	}
	#endregion
}
