using System.Collections;

namespace CommunityServer.Components.SearchBarrel
{
	/// <summary>
	/// The words of a search as the barrel stores them (hashes of the lower-cased word): And must
	/// all be found; Or, the words either side of an "or", are alternatives (one is enough).
	/// </summary>
	public class SearchTerms
	{
		public int[] And;
		public int[] Or;

		/// <summary>
		/// "and" between words is the default and is dropped; words shorter than 3 characters are
		/// not in the barrel and are left out.
		/// </summary>
		public static SearchTerms GetSearchTerms(string searchText)
		{
			ArrayList and = new ArrayList();
			ArrayList or = new ArrayList();

			if (searchText != null)
			{
				string text = CSRegex.CleanSearchTermsANDRegex().Replace(" " + searchText + " ", " ");
				string[] groups = CSRegex.CleanSearchTermsORRegex().Split(text);
				for (int g = 0; g < groups.Length; g++)
				{
					string[] words = CleanSearchTerms(groups[g]);
					for (int i = 0; i < words.Length; i++)
					{
						if (words[i].Length < 3)
							continue;
						bool alternative = (i == 0 && g > 0) || (i == words.Length - 1 && g < groups.Length - 1);
						(alternative ? or : and).Add(words[i].ToLower().GetHashCode());
					}
				}
			}

			SearchTerms terms = new SearchTerms();
			terms.And = (int[])and.ToArray(typeof(int));
			terms.Or = (int[])or.ToArray(typeof(int));
			return terms;
		}

		/// <summary>
		/// The words of the text: everything but letters, digits and spaces removed, split at
		/// spaces. Null gives no words.
		/// </summary>
		public static string[] CleanSearchTerms(string text)
		{
			if (text == null)
				return new string[0];
			string clean = CSRegex.CleanSearchTermsWRegex().Replace(text, string.Empty);
			return clean.Split(new char[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
