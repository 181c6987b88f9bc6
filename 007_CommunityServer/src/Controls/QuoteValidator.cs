/*
 * Validator that passes when the editor text has as many [quote] or [quote user="…"] openings as
 * [/quote] closings. It also passes when the target is not an Editor.
 */
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class QuoteValidator : BaseValidator
	{
		protected override bool EvaluateIsValid()
		{
			Editor editor = FindControl(ControlToValidate) as Editor;
			if (editor != null)
			{
				MatchCollection openingTags = Regex.Matches(editor.Text, "\\[quote((?:\\s*)user=(?:\\\"|&quot;|&#34;).*?(?:\\\"|&quot;|&#34;))?\\]");
				MatchCollection closingTags = Regex.Matches(editor.Text, "\\[\\/quote(?:\\s*)\\]");
				// Counts are compared, not nesting, so "[/quote][quote]" passes.
				return openingTags.Count == closingTags.Count;
			}
			return true;
		}
	}
}
