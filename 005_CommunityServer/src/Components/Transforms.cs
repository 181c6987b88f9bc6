using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Text transformations applied to posted content: censoring, emoticons and BBCode.
	/// The censored words are the &lt;word find="..." replace="..."/&gt; entries of the
	/// CommunityServer/Censorship section of communityserver.config (a missing replace writes
	/// asterisks of the word's length); words match whole and without regard to case.
	/// </summary>
	public sealed class Transforms
	{
		private static readonly string censorCacheKey = "Transforms-Censorship";

		private Transforms()
		{
		}

		#region Censorship

		private class CensoredWord
		{
			public Regex Pattern;
			public string Replacement;
		}

		private static List<CensoredWord> GetCensoredWords()
		{
			List<CensoredWord> words = CSCache.Get(censorCacheKey) as List<CensoredWord>;
			if (words != null)
				return words;

			words = new List<CensoredWord>();
			XmlNode section = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/Censorship");
			if (section != null)
			{
				foreach (XmlNode node in section.SelectNodes("word"))
				{
					XmlAttribute find = node.Attributes["find"];
					if (find == null || find.Value.Trim().Length == 0)
						continue;

					CensoredWord word = new CensoredWord();
					word.Pattern = new Regex("(?<![\\w])" + Regex.Escape(find.Value.Trim()) + "(?![\\w])", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					XmlAttribute replace = node.Attributes["replace"];
					word.Replacement = replace == null ? new string('*', find.Value.Trim().Length) : replace.Value;
					words.Add(word);
				}
			}
			CSCache.Insert(censorCacheKey, words, new System.Web.Caching.CacheDependency(null, new string[] { CSConfiguration.CacheKey }));
			return words;
		}

		/// <summary>
		/// The text with every censored word replaced.
		/// </summary>
		public static string CensorPost(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			foreach (CensoredWord word in GetCensoredWords())
				text = word.Pattern.Replace(text, word.Replacement);
			return text;
		}

		/// <summary>
		/// True when the text holds no censored word.
		/// </summary>
		public static bool IsValidCensorText(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return true;

			foreach (CensoredWord word in GetCensoredWords())
			{
				if (word.Pattern.IsMatch(text))
					return false;
			}
			return true;
		}

		#endregion

		#region Emoticons

		/// <summary>
		/// Replaces the codes of the site's emoticons by their images (longest codes first, so
		/// ":))" wins over ":)"); text inside markup tags is left alone.
		/// </summary>
		public static string EmoticonTransforms(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			List<Smiley> smilies = new List<Smiley>(Smilies.GetSmilies());
			smilies.RemoveAll(delegate(Smiley s) { return Globals.IsNullorEmpty(s.SmileyCode); });
			if (smilies.Count == 0)
				return text;
			smilies.Sort(delegate(Smiley a, Smiley b) { return b.SmileyCode.Length.CompareTo(a.SmileyCode.Length); });

			StringBuilder pattern = new StringBuilder("<[^>]*>");
			foreach (Smiley smiley in smilies)
			{
				string code = Regex.Escape(smiley.SmileyCode);
				pattern.Append('|').Append(smiley.BracketSafe ? "\\[" + code + "\\]" : code);
			}

			return Regex.Replace(text, pattern.ToString(), delegate(Match m)
			{
				if (m.Value.StartsWith("<"))
					return m.Value;

				foreach (Smiley smiley in smilies)
				{
					string written = smiley.BracketSafe ? "[" + smiley.SmileyCode + "]" : smiley.SmileyCode;
					if (m.Value == written)
						return string.Format("<img src=\"{0}/{1}\" alt=\"{2}\" title=\"{2}\" border=\"0\" />", Globals.ApplicationPath, HttpUtility.HtmlAttributeEncode(smiley.SmileyUrl), HttpUtility.HtmlAttributeEncode(smiley.SmileyText));
				}
				return m.Value;
			});
		}

		#endregion

		#region Plain text

		/// <summary>
		/// The text without any markup (for mail bodies, meta tags and footers).
		/// </summary>
		public static string StripHtmlXmlTags(string text)
		{
			return Formatter.RemoveHtml(text);
		}

		/// <summary>
		/// The body as plain text for previews.
		/// </summary>
		public static string StripForPreview(string body)
		{
			return Formatter.RemoveHtml(body);
		}

		private static readonly Regex codeBlockRegex = new Regex("\\[code(?:\\s+language\\s*=\\s*(?:\"|&quot;)?(?<language>[^\"&\\]]*)(?:\"|&quot;)?)?\\s*\\](?<code>.*?)\\[/code\\s*\\]", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

		/// <summary>
		/// [code]...[/code] (optionally [code language="C#"]) become pre blocks whose contents are
		/// shown as typed (encoded once).
		/// </summary>
		public static string EncodeCodeBlocks(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			return codeBlockRegex.Replace(text, delegate(Match m)
			{
				string language = m.Groups["language"].Value.Trim();
				string cssClass = language.Length == 0 ? "CodeBlock" : "CodeBlock " + Globals.HtmlEncode(language);
				return "<pre class=\"" + cssClass + "\">" + Globals.EnsureHtmlEncoded(m.Groups["code"].Value) + "</pre>";
			});
		}

		public static string FormatPostText(string text)
		{
			return FormatPostText(text, PostContentType.Text);
		}

		/// <summary>
		/// Text typed with line breaks made into paragraphs for display: blank lines separate
		/// paragraphs, single line breaks become &lt;br /&gt;. Text that already has paragraphs
		/// (CSRegex.TextToParagraphStartRegex), and HTML bodies with markup, stay as they are.
		/// </summary>
		public static string FormatPostText(string text, PostContentType type)
		{
			if (Globals.IsNullorEmpty(text) || CSRegex.TextToParagraphStartRegex().IsMatch(text))
				return text;
			if (type == PostContentType.HTML && text.IndexOf('<') >= 0)
				return text;

			StringBuilder sb = new StringBuilder();
			foreach (string paragraph in Regex.Split(text.Replace("\r\n", "\n").Trim(), "\\n\\s*\\n"))
			{
				if (paragraph.Trim().Length > 0)
					sb.Append("<p>").Append(paragraph.Trim().Replace("\n", "<br />")).Append("</p>");
			}
			return sb.ToString();
		}

		#endregion

		#region BBCode

		private static readonly Regex[] bbPatterns = new Regex[]
		{
			new Regex(@"\[b\](.*?)\[/b\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[i\](.*?)\[/i\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[u\](.*?)\[/u\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[s\](.*?)\[/s\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[url\](.*?)\[/url\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[url=([^\]]+)\](.*?)\[/url\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[img\](.*?)\[/img\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[quote\](.*?)\[/quote\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[quote=([^\]]+)\](.*?)\[/quote\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[code\](.*?)\[/code\]", RegexOptions.IgnoreCase | RegexOptions.Singleline),
			new Regex(@"\[color=([#\w]+)\](.*?)\[/color\]", RegexOptions.IgnoreCase | RegexOptions.Singleline)
		};

		private static readonly string[] bbReplacements = new string[]
		{
			"<strong>$1</strong>",
			"<em>$1</em>",
			"<u>$1</u>",
			"<s>$1</s>",
			"<a href=\"$1\">$1</a>",
			"<a href=\"$1\">$2</a>",
			"<img src=\"$1\" alt=\"\" />",
			"<blockquote>$1</blockquote>",
			"<blockquote><div>$1:</div>$2</blockquote>",
			"<pre>$1</pre>",
			"<span style=\"color:$1\">$2</span>"
		};

		/// <summary>
		/// Turns [quote]...[/quote] and [quote user="name"]...[/quote] into blockquotes, the name
		/// (when given) as a heading; nested quotes are converted from the innermost outwards.
		/// </summary>
		public static string BBQuoteCodeToHtml(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			Regex quote = CSRegex.QuoteBBCodesRegex();
			string previous;
			do
			{
				previous = text;
				text = quote.Replace(text, delegate(Match m)
				{
					// The lazy match of an outer quote ends at the inner closing tag: convert the
					// inner quote now and the outer one in the next pass.
					int inner = m.Value.LastIndexOf("[quote", StringComparison.OrdinalIgnoreCase);
					if (inner > 0)
						return m.Value.Substring(0, inner) + quote.Replace(m.Value.Substring(inner), new MatchEvaluator(QuoteToHtml), 1);
					return QuoteToHtml(m);
				});
			}
			while (text != previous);
			return text;
		}

		private static string QuoteToHtml(Match m)
		{
			string user = m.Groups["user"].Value;
			string heading = Globals.IsNullorEmpty(user) ? string.Empty : "<div class=\"BBQuoteName\">" + user + ":</div>";
			return "<blockquote class=\"BBQuote\">" + heading + m.Groups["contents"].Value + "</blockquote>";
		}

		/// <summary>
		/// Turns BBCode ([b], [i], [u], [s], [url], [img], [quote], [code], [color]) into markup.
		/// </summary>
		public static string BBcodeToHtml(string text)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			for (int i = 0; i < bbPatterns.Length; i++)
			{
				string previous;
				do
				{
					// Repeated so nested codes of the same kind are converted too.
					previous = text;
					text = bbPatterns[i].Replace(text, bbReplacements[i]);
				}
				while (text != previous);
			}
			return text;
		}

		#endregion
	}
}
