/*
 * Finds a `<script` tag whose line also holds runat=server and a quoted language attribute, and
 * captures that value. FindFirstChar moves runtextpos to the next case-insensitive "<script". Go
 * then checks that line, picks the language value and the last '>' after it on the closing quote's
 * line, records group 1 (the value) and group 0 (the tag), and moves runtextpos past the match.
 * Text is lowered with the current culture and compared to lowercase literals. SourceLanguage02
 * wires in the factory and names group 1 "lang".
 */
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	internal class SourceLanguage02Runner117 : RegexRunner
	{
		protected override void Go()
		{
			string text = runtext;
			int start = runtextpos;
			int end = runtextend;

			// the tag's line must carry runat="server"
			if (!HasServerAttribute(text, start, end))
				return;

			if (!MatchesAt(text, start, end, "<script"))
				return;

			// the last language attribute on the line wins
			int lineEnd = FindLineEnd(text, start + 7, end);
			// Scanning down from the newline makes the first hit the rightmost "language" that
			// starts after "<script".
			for (int pos = lineEnd; pos >= start + 7; pos--)
			{
				if (!MatchesAt(text, pos, end, "language"))
					continue;

				// For `language = "VB"`, pos+8 is just past the word, and whitespace is skipped on
				// both sides of '=' before the opening quote is required.
				int i = SkipWhiteSpace(text, pos + 8, end);
				if (i >= end || Lower(text[i]) != '=')
					continue;
				i = SkipWhiteSpace(text, i + 1, end);
				if (i >= end || Lower(text[i]) != '"')
					continue;

				int valueStart = i + 1;
				// An empty value such as language="" is rejected, so group 1 always holds at least
				// one character.
				if (valueStart >= end || Lower(text[valueStart]) == '"')
					continue;
				int valueEnd = text.IndexOf('"', valueStart, end - valueStart);
				if (valueEnd < 0)
					continue;

				int closeLineEnd = FindLineEnd(text, valueEnd + 1, end);
				// Only the span from the closing quote to the end of that quote's line is
				// searched, rightmost '>' first; with the quote at 20 and the newline at 30,
				// positions 29 down to 21 are checked.
				int tagEnd = closeLineEnd > valueEnd + 1
					? text.LastIndexOf('>', closeLineEnd - 1, closeLineEnd - valueEnd - 1)
					: -1;
				if (tagEnd < 0)
					continue;

				Capture(1, valueStart, valueEnd);
				Capture(0, start, tagEnd + 1);
				runtextpos = tagEnd + 1;
				return;
			}
		}

		protected override bool FindFirstChar()
		{
			string text = runtext;
			int end = runtextend;

			// Stops once fewer than seven characters remain, since "<script" can no longer fit.
			for (int pos = runtextpos; pos + 7 <= end; pos++)
			{
				if (MatchesAt(text, pos, end, "<script"))
				{
					runtextpos = pos;
					return true;
				}
			}

			runtextpos = runtextend;
			return false;
		}

		protected override void InitTrackCount() { runtrackcount = 19; }

		private static bool HasServerAttribute(string text, int start, int end)
		{
			int lineEnd = FindLineEnd(text, start, end);
			for (int pos = start; pos <= lineEnd; pos++)
			{
				if (!MatchesAt(text, pos, end, "runat"))
					continue;

				// An '=' is required after "runat"; the opening quote is optional and no closing
				// quote is checked.
				int i = SkipWhiteSpace(text, pos + 5, end);
				if (i >= end || Lower(text[i]) != '=')
					continue;
				i = SkipWhiteSpace(text, i + 1, end);
				if (i < end && Lower(text[i]) == '"')
					i++;
				if (MatchesAt(text, i, end, "server"))
					return true;
			}
			return false;
		}

		private static bool MatchesAt(string text, int pos, int end, string word)
		{
			// Out-of-range positions return false rather than throwing, so callers may pass
			// indexes at or past end. The word must be lowercase, because only the text side is
			// lowered.
			if (pos < 0 || pos + word.Length > end)
				return false;
			for (int i = 0; i < word.Length; i++)
			{
				if (Lower(text[pos + i]) != word[i])
					return false;
			}
			return true;
		}

		private static int FindLineEnd(string text, int from, int end)
		{
			int pos = from;
			// Returns end when the range holds no newline.
			while (pos < end && Lower(text[pos]) != '\n')
				pos++;
			return pos;
		}

		private static int SkipWhiteSpace(string text, int from, int end)
		{
			int pos = from;
			while (pos < end && char.IsWhiteSpace(Lower(text[pos])))
				pos++;
			return pos;
		}

		private static char Lower(char ch)
		{
			return char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
		}
	}

	internal class SourceLanguage02Factory117 : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance()
			{ 
		return new SourceLanguage02Runner117();
			}
	}	
	
	
	/// <summary>
	/// This regular expression is used to discover the source language.
	/// </summary>
	public class SourceLanguage02 : Regex
	{
		public SourceLanguage02()
		{
			pattern = "(?i)(?=.*runat\\s*=\\s*\"?server\"?)<script.*language\\s*=\\s*\"(?<lang>[^\"]+)\".*>";
			roptions = System.Text.RegularExpressions.RegexOptions.None;
			factory = new SourceLanguage02Factory117();
			capnames = new System.Collections.Hashtable();
			// These numbers match the Capture calls in Go: 1 for the language value, 0 for the
			// whole tag.
			capnames.Add("lang",1);
			capnames.Add("0",0);
			capslist = new System.String[] {
	"0",
	"lang"};
			capsize = 2;
			InitializeReferences();
		}
	}
}
