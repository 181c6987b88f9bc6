using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Shows the changes between two versions of a text (a page's title, body or tags) in one
	/// text: words only the older version has are wrapped in &lt;del&gt;, words only the newer
	/// has in &lt;ins&gt;, the rest is kept. HTML tags of the newer version are kept as they
	/// are (never wrapped), those only the older one has are left out; spacing is kept.
	/// </summary>
	public class Merger
	{
		private static readonly Regex tokenPattern = new Regex(@"<[^>]*>|\s+|[^<\s]+", RegexOptions.Compiled);

		private readonly string _older;
		private readonly string _newer;

		public Merger(string older, string newer)
		{
			_older = older ?? string.Empty;
			_newer = newer ?? string.Empty;
		}

		public string Merge()
		{
			List<string> a = Tokens(_older);
			List<string> b = Tokens(_newer);

			// lcs[i, j]: length of the longest common run of a[i..] and b[j..]
			int[,] lcs = new int[a.Count + 1, b.Count + 1];
			for (int i = a.Count - 1; i >= 0; i--)
				for (int j = b.Count - 1; j >= 0; j--)
					lcs[i, j] = a[i] == b[j] ? lcs[i + 1, j + 1] + 1 : System.Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

			StringBuilder result = new StringBuilder();
			int x = 0, y = 0;
			while (x < a.Count || y < b.Count)
			{
				if (x < a.Count && y < b.Count && a[x] == b[y])
				{
					result.Append(b[y]);
					x++; y++;
				}
				else if (y < b.Count && (x == a.Count || lcs[x, y + 1] >= lcs[x + 1, y]))
				{
					result.Append(IsMarkupOrSpace(b[y]) ? b[y] : "<ins>" + b[y] + "</ins>");
					y++;
				}
				else
				{
					if (!IsMarkupOrSpace(a[x]))
						result.Append("<del>" + a[x] + "</del>");
					else if (!a[x].StartsWith("<"))
						result.Append(a[x]);
					x++;
				}
			}
			return result.ToString();
		}

		private static List<string> Tokens(string text)
		{
			List<string> tokens = new List<string>();
			foreach (Match m in tokenPattern.Matches(text))
				tokens.Add(m.Value);
			return tokens;
		}

		private static bool IsMarkupOrSpace(string token)
		{
			return token.StartsWith("<") || token.Trim().Length == 0;
		}
	}
}
