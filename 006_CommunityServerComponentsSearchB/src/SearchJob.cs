/*
 * Shared base for scheduled indexing tasks. Execute runs once per site setting: it creates a
 * context for that site, asks the subclass to index a batch of 50 posts, then unloads the context.
 * Subclasses build word tables with Index and pass them to InsertIntoSearchBarrel, which fills
 * each word's Weight through the subclass's CalculateWordRank before the data provider stores
 * them.
 */
using System;
using System.Xml;
using System.Collections;

using Valbeto.Tasks;

namespace CommunityServer.Components.SearchBarrel
{
	public abstract class SearchJob : ITask 
	{
    public abstract void IndexPosts(int setSize, int settingsID);
    protected abstract double CalculateWordRank(Word word, Post post, int totalBodyWords);

		/// <summary>
		/// Weights are filled in for every word before the table is handed to the data provider.
		/// </summary>
		public void InsertIntoSearchBarrel( Hashtable words, Post post, int settingsID, int totalBodyWords)
		{
      foreach ( int temp in words.Keys )
      {
        Word word = words[ temp ] as Word;
        word.Weight = CalculateWordRank( word, post, totalBodyWords );
      }

			CommonDataProvider dataProvider = CommonDataProvider.Instance();
			dataProvider.InsertIntoSearchBarrel( words, post, settingsID );
		}

    /// <summary>
    /// Each run indexes at most one batch of 50 posts per site.
    /// </summary>
    protected void IndexPosts(int settingsID)
    {
      //Make sure Context is set up properly.
      CSContext.Create(settingsID);

      this.IndexPosts(50, settingsID);

      //So site can continue its processing without error.
      CSContext.Unload();
    }

    public void Execute(XmlNode node)
    {
      SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(this.IndexPosts));
    }

    /// <summary>
    /// Adds the cleaned terms of contentToIndex to words and returns the same table. Terms shorter
    /// than 3 characters and ignore-listed terms are dropped. Each kept term is keyed by the hash
    /// code of its lower-case form, so case variants share one Word whose occurrence grows under
    /// the given location.
    /// </summary>
    protected static Hashtable Index( string contentToIndex, Hashtable words, WordLocation wordLocation, int settingsID )
    {
      Hashtable ignore = SearchJob.GetIgnoreWords(settingsID);
			
			string[] searchList = SearchTerms.CleanSearchTerms(contentToIndex);

			if (searchList.Length == 0) 
			{
				return words;
			}

			foreach (string sValue in searchList)
			{
				if (sValue != null && sValue.Length >= 3)
        {
          int hash = sValue.ToLower().GetHashCode();
					// The ignore table is looked up by the same hash, so its keys must be
					// lower-case hash codes as well.
					if (!ignore.ContainsKey(hash))
					{
						if (!words.Contains(hash))
						{
							words.Add(hash, new Word(sValue, wordLocation));
						}
						else
						{
							((Word)words[hash]).IncrementOccurence(wordLocation);
						}
					}
				}
			}

			return words;
    }


    /// <summary>
    /// Cached per site under a key containing the settings ID; the data provider is queried only on
    /// a cache miss.
    /// </summary>
    private static Hashtable GetIgnoreWords(int settingsID)
    {
      string key = String.Format("SettingsID:{0}SearchIgnoreWordsTable", settingsID);

      Hashtable words = CSCache.Get(key) as Hashtable;

      if (words == null)
      {
        CommonDataProvider cmd = CommonDataProvider.Instance();
        words = cmd.GetSearchIgnoreWords(settingsID);

        CSCache.Max(key, words);
      }

      return words;
    }
	}
}
