/*
 * Matches input made up entirely of an HTML object embed whose data URL is on
 * downloads.thespringbox.com, optionally followed by a div holding a springwidgets.com link. The
 * SpringWidgets constructor fixes the pattern, options and capture count, and attaches the factory
 * whose runner does the matching.
 */
namespace CommunityServer.RegexLibrary {
	using System.Resources;
	using System.Text.RegularExpressions;
	
	/// <summary>
	/// Regular expression built from:
	///     ^\W*<object[^>]*?data="http://downloads\.thespringbox\.com[^"]*"[^>]*>(?:<param[^>]*?/>|<embed[^>]*?src="http://downloads\.thespringbox\.com[^"]*"[^>]*?>(?:</embed>)?|\W*)*</object>(?:\W*<div[^>]*>\W*<a[^>]*?href="http://(?:www\.)?springwidgets\.com[^"]*"[^>]*>[^<>]*</a>\W*</div>)?\W*$
	/// </summary>
	internal class SpringWidgetsFactory60 : RegexRunnerFactory {
	
		
		/// <summary>
		/// Creates an instance of a runner class.
		/// </summary>
		protected override RegexRunner CreateInstance() {
			// Regex calls this whenever it needs a runner to carry out a match.
			return new SpringWidgetsRunner60();
		}
	}

	
	/// <summary>
	/// Regular expression built from:
	///     ^\W*<object[^>]*?data="http://downloads\.thespringbox\.com[^"]*"[^>]*>(?:<param[^>]*?/>|<embed[^>]*?src="http://downloads\.thespringbox\.com[^"]*"[^>]*?>(?:</embed>)?|\W*)*</object>(?:\W*<div[^>]*>\W*<a[^>]*?href="http://(?:www\.)?springwidgets\.com[^"]*"[^>]*>[^<>]*</a>\W*</div>)?\W*$
	/// </summary>
	public class SpringWidgets : Regex {
		
		/// <summary>
		/// Construct and intialize the class.
		/// </summary>
		public SpringWidgets() {
			pattern = "^\\W*<object[^>]*?data=\"http://downloads\\.thespringbox\\.com[^\"]*\"[^>]*>(?:<param[^>]*?/>|<embed[^>]*?src=\"http://downloads\\.thespringbox\\.com[^\"]*\"[^>]*?>(?:</embed>)?|\\W*)*</object>(?:\\W*<div[^>]*>\\W*<a[^>]*?href=\"http://(?:www\\.)?springwidgets\\.com[^\"]*\"[^>]*>[^<>]*</a>\\W*</div>)?\\W*$";
			// IgnoreCase lets tag names and hosts match in any letter case.
			roptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			factory = new SpringWidgetsFactory60();
			// One slot holds group 0, the whole match, because every group in the pattern is
			// non-capturing.
			capsize = 1;
			InitializeReferences();
		}
	}
}
