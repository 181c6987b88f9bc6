/*
 * Covers the search barrel's two inputs: word counting for the index and the splitting of a search
 * string into required and alternative word hashes. Probe subclasses ForumsSearchJob only to reach
 * its Index method.
 */
using System;
using System.Collections;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Components.SearchBarrel;
using Tests.Core;
using Xunit;

namespace Tests.Search
{
    /// <summary>The search barrel's (006) word index and the reading of a search into barrel words.</summary>
    public class SearchBarrelTests : IDisposable
    {
        private readonly CoreSite site = new CoreSite();

        public void Dispose() { site.Dispose(); }

        private class Probe : ForumsSearchJob
        {
            /// <summary>
            /// Indexes the text as subject words under settings 1000 into a fresh table keyed by
            /// word hash.
            /// </summary>
            public static Hashtable Words(string text) { return Index(text, new Hashtable(), WordLocation.Subject, 1000); }
        }

        [Fact]
        public void IndexCountsWordsOfAnyCaseAndSkipsShortAndIgnoredOnes()
        {
            Hashtable ignore = new Hashtable();
            // Ignored words are keyed by the hash code of the lower-case word and cached under the
            // settings-1000 key.
            ignore["the".GetHashCode()] = "the";
            CSCache.Max("SettingsID:1000SearchIgnoreWordsTable", ignore);

            Hashtable words = Probe.Words("The Zeppelin, the zeppelin! An ox.");
            // "the" is ignored and "an"/"ox" are too short, leaving only "zeppelin".
            Assert.Equal(1, words.Count);
            Word word = (Word)words["zeppelin".GetHashCode()];
            // Both cases of "Zeppelin" count as one word: two subject occurrences, with weight 10.
            Assert.Equal(2, word.Occurence);
            Assert.Equal(10, word.OccurenceWeight);
        }

        [Fact]
        public void WordsBesideOrAreAlternativesAndTheRestMustAllBeFound()
        {
            // "OR" makes its neighbours, "car" and "bike", alternatives; "and" and "at" are
            // dropped, and "Red" is lower-cased before hashing.
            SearchTerms terms = SearchTerms.GetSearchTerms("Red car OR bike and boat at");
            Assert.Equal(new int[] { "red".GetHashCode(), "boat".GetHashCode() }, terms.And);
            Assert.Equal(new int[] { "car".GetHashCode(), "bike".GetHashCode() }, terms.Or);
        }
    }
}
