/*
 * Tests whether text is only a script tag sourced from the widget host, optionally followed by a
 * noscript block of text and links and by an image tag, with non-word characters between and
 * around them.
 */
namespace CommunityServer.RegexLibrary {
	using System.Text.RegularExpressions;
	// Matches with WidgetBoxScript's own pattern and options through the interpreter.
	internal class WidgetBoxScriptRunner61 : InterpretedRegexRunner {
	}
	internal class WidgetBoxScriptFactory61 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() {
			return new WidgetBoxScriptRunner61();
		}
	}
	public class WidgetBoxScript : Regex {
		public WidgetBoxScript() {
			pattern = "^\\W*<script[^>]*src=\"http://widgetserver\\.com/[^\"]*\"[^>]*>\\W*</script>\\W*(?:<noscript>(?:[^<" +
			">]*|<a href=\"http://(?:www\\.)?widgetbox\\.com[^\"]*\"[^>]*>|</a>)*</noscript>)?\\W*(?:<img[^>]*src=" +
			"\"http://runtime\\.widgetbox\\.com[^\"]*\"[^>/]*/>)?\\W*$";
			// IgnoreCase lets tag names and URLs match in any letter case.
			roptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			factory = new WidgetBoxScriptFactory61();
			capsize = 1;
			InitializeReferences();
		}
	}
}
