/*
 * Each class fixes one pattern with IgnoreCase and Singleline, so callers just construct it and
 * match.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary{
	using System.Text.RegularExpressions;

	public class JavascriptSrcAttribute: Regex
	{
		public JavascriptSrcAttribute()
			: base("src\\w*?=[ \"]*?(?<url>[^ \"\\r\\n$]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline)
		{
		}
	}
	public class LinkStyleTag: Regex
	{
		public LinkStyleTag()
			: base("<style(?<attributes>[^>]*)>(?:(?<text>.*?)</style>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline)
		{
		}
	}
	public class LinkMediaAttribute: Regex
	{
		public LinkMediaAttribute()
			: base("media\\w*?=[ \"]*?(?<media>[^\"\\r\\n$]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline)
		{
		}
	}
}
