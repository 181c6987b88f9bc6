/*
 * Cleans the HTML in the formatted body of file gallery entries and comments when they are created
 * or updated.
 */
namespace CommunityServer.Files.Components {
	using CommunityServer.Components;

	public class HtmlScrubbingModule : BaseFilesFormattedBodyModule {

		protected override void Format(Entry e) {
			e.FormattedBody = HtmlScrubber.Clean(e.FormattedBody, false, true);
		}

		protected override void Format(EntryComment ec) {
			ec.FormattedBody = HtmlScrubber.Clean(ec.FormattedBody, false, true);
		}
	}
}
