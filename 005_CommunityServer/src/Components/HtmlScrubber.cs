using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
	/// <summary>
	/// Makes member-supplied markup safe to store and show: only common formatting elements and
	/// their plain attributes stay; scripts, styles and embedded objects are removed with their
	/// content; event handler attributes go; links and sources must use http, https, mailto, mms or
	/// a site path; inline styles keep only well-formed properties. Elements are found with
	/// CSRegex.HtmlScrubberRegex (groups end, tag, attributes, self).
	/// </summary>
	public sealed class HtmlScrubber
	{
		private static readonly Dictionary<string, string[]> allowedTags = CreateAllowedTags();
		private static readonly string[] urlAttributes = new string[] { "href", "src", "cite" };
		private static readonly Regex removedBlocks = new Regex("<(script|style|object|embed|iframe|frameset|frame|applet|noscript)\\b[^>]*>.*?</\\1\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
		private static readonly Regex attributeRegex = new Regex("(?<name>[^\\s=/>\"']+)(?:\\s*=\\s*(?:\"(?<value>[^\"]*)\"|'(?<value>[^']*)'|(?<value>[^\\s>]+)))?", RegexOptions.Singleline | RegexOptions.Compiled);

		private HtmlScrubber()
		{
		}

		private static Dictionary<string, string[]> CreateAllowedTags()
		{
			string[] common = new string[] { "class", "style", "title", "dir", "lang", "align" };
			Dictionary<string, string[]> tags = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
			foreach (string tag in new string[] { "b", "strong", "i", "em", "u", "s", "strike", "sub", "sup", "small", "big",
				"p", "div", "span", "blockquote", "pre", "code", "ul", "ol", "li", "dl", "dt", "dd",
				"h1", "h2", "h3", "h4", "h5", "h6", "table", "thead", "tbody", "tfoot", "tr", "caption", "center", "address", "abbr", "acronym" })
				tags[tag] = common;
			tags["br"] = new string[] { "clear" };
			tags["hr"] = new string[] { "class", "style", "size", "width", "noshade" };
			tags["a"] = new string[] { "href", "title", "name", "rel", "class", "style", "target" };
			tags["img"] = new string[] { "src", "alt", "title", "width", "height", "border", "align", "class", "style", "hspace", "vspace" };
			tags["font"] = new string[] { "color", "face", "size", "class", "style" };
			tags["td"] = new string[] { "class", "style", "align", "valign", "colspan", "rowspan", "width", "height", "nowrap" };
			tags["th"] = tags["td"];
			tags["table"] = new string[] { "class", "style", "align", "border", "cellpadding", "cellspacing", "width", "summary" };
			tags["q"] = new string[] { "cite", "class", "style" };
			return tags;
		}

		/// <summary>
		/// The scrubbed text. With convertBbcode BBCode is turned into markup first (and scrubbed
		/// with the rest); with convertEmoticons the site's emoticon codes become their images
		/// afterwards.
		/// </summary>
		public static string Clean(string text, bool convertBbcode, bool convertEmoticons)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			if (convertBbcode)
				text = Transforms.BBcodeToHtml(text);

			text = removedBlocks.Replace(text, string.Empty);
			text = CSRegex.HtmlScrubberRegex().Replace(text, new MatchEvaluator(CleanTag));

			if (convertEmoticons)
				text = Transforms.EmoticonTransforms(text);

			return text;
		}

		private static string CleanTag(Match match)
		{
			string tag = match.Groups["tag"].Value.ToLowerInvariant();
			string[] attributes;
			if (!allowedTags.TryGetValue(tag, out attributes))
				return string.Empty;

			if (match.Groups["end"].Success)
				return "</" + tag + ">";

			StringBuilder sb = new StringBuilder("<").Append(tag);
			foreach (Match attribute in attributeRegex.Matches(match.Groups["attributes"].Value))
			{
				string name = attribute.Groups["name"].Value.ToLowerInvariant();
				if (Array.IndexOf(attributes, name) < 0 || CSRegex.BannedCharactersRegex().IsMatch(name))
					continue;

				string value = attribute.Groups["value"].Success ? attribute.Groups["value"].Value : name;
				if (Array.IndexOf(urlAttributes, name) >= 0)
				{
					string url = value.Trim();
					if (!CSRegex.HtmlValidProtocolsRegex().IsMatch(url) || CSRegex.JsAttributeRegex().IsMatch(url))
						continue;
				}
				else if (name == "style")
				{
					value = CleanStyle(value);
					if (value.Length == 0)
						continue;
				}
				else if (CSRegex.JsAttributeRegex().IsMatch(value))
				{
					continue;
				}

				sb.Append(' ').Append(name).Append("=\"").Append(value.Replace("\"", "&quot;")).Append('"');
			}

			if (match.Groups["self"].Success || tag == "br" || tag == "hr" || tag == "img")
				sb.Append(" /");
			return sb.Append('>').ToString();
		}

		/// <summary>
		/// Keeps the "property: value" pairs whose property and value are well formed.
		/// </summary>
		private static string CleanStyle(string style)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string declaration in style.Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon <= 0)
					continue;

				string property = declaration.Substring(0, colon).Trim();
				string value = declaration.Substring(colon + 1).Trim();
				if (property.Length == 0 || value.Length == 0)
					continue;
				if (!CSRegex.StylePropertyRegex().IsMatch(property) || !CSRegex.StyleValueRegex().IsMatch(value))
					continue;

				sb.Append(property).Append(':').Append(value).Append(';');
			}
			return sb.ToString();
		}
	}
}
