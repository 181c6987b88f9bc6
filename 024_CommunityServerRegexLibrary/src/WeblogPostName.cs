/*
 * Rejects all-digit names: after leading digits and one non-digit, at most 224 characters may
 * follow.
 */
namespace CommunityServer.RegexLibrary
{
	using System.Resources;
	using System.Text.RegularExpressions;

	public class WeblogPostName : System.Text.RegularExpressions.Regex {
		public WeblogPostName()
			: base("^[0-9]*[^0-9].{0,224}$", RegexOptions.IgnoreCase) {
		}
	}
}
