/*
 * Five Regex subclasses fix the patterns for checking HTML input: link protocols, whitespace, CSS
 * property names and values, and bracketed text. Each only passes its pattern and options to the
 * base constructor, and callers use the inherited match methods.
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary {
	public class HtmlValidProtocols:Regex
	{
		/// <summary>
		/// The pattern is anchored only at the start, so "javascript:x" fails and "/page" passes.
		/// </summary>
		public HtmlValidProtocols()
			: base("^((http(s)?|mailto|mms):|/)", RegexOptions.IgnoreCase)
		{
		}
	}

	public class BannedCharacters:Regex
	{
		public BannedCharacters()
			: base("\\s", RegexOptions.None)
		{
		}
	}

	public class StyleProperty:Regex
	{
		public StyleProperty()
			: base("^[a-z\\-]*$", RegexOptions.IgnoreCase)
		{
		}
	}

	public class StyleValue:Regex
	{
		/// <summary>
		/// Each whitespace-separated token must be a hex colour, a url() starting with http(s) or
		/// "/", a percentage, or a plain word. For example, "#fff 10%" matches.
		/// </summary>
		public StyleValue()
			: base("^(?:(?:\\#[0-9a-f]{3,6}|url\\(\\'?(?:https?:|/)[^\\)\\<\\>\\\"\\'\\&]*?\\'?\\)|[0-9\\.]+\\%|[a-z0-9\\.\\-\\,\\']+)(?:\\s+|$))+$", RegexOptions.IgnoreCase)
		{
		}
	}

	public class TextPart:Regex
	{
		/// <summary>
		/// The pattern is unanchored, so it finds "[a b]" inside longer text.
		/// </summary>
		public TextPart()
			: base("\\[[a-zA-Z0-9:_.\\$\\-\\+\\!\\*\\'\\(\\)\\%\\&\\,\\/\\;\\=\\?\\@\\s]+\\]", RegexOptions.IgnoreCase)
		{
		}
	}
}
