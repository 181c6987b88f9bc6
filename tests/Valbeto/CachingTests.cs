/*
 * Checks the cache through its static entry points. A typed store fills an entry from a loader
 * delegate and serves later reads from the cache, and Update reruns the loader kept for a key. A
 * failing loader goes to a process-wide error handler, and entries can be inserted, removed, or
 * removed by pattern. The calls are static, so state outlives each test, and each test uses keys
 * of its own.
 */
using System;
using Valbeto.Common.Caching;
using Xunit;

namespace Tests.Valbeto
{
    public class CachingTests
    {
        [Fact]
        public void LoaderFillsEntryOnceAndLaterGetsComeFromCache()
        {
            int loads = 0;
            // The loader numbers its results, so "value1" on both reads proves the second read
            // never called it.
            TCache.CacheLoaderDelegate loader = delegate { loads++; return "value" + loads; };

            Assert.Equal("value1", CacheStore<string>.Get("caching-test-once", 60, 60, loader));
            Assert.Equal("value1", CacheStore<string>.Get("caching-test-once", 60, 60, loader));
            Assert.Equal(1, loads);
        }

        [Fact]
        public void UpdateRunsTheRegisteredLoaderAgain()
        {
            int loads = 0;
            CacheStore<string>.Get("caching-test-update", 60, 60, delegate { loads++; return "v" + loads; });

            // Update gets only the key, so it must rerun the loader registered by the Get above;
            // v2 shows it ran once more.
            CacheStore.Update("caching-test-update");

            Assert.Equal("v2", CacheStore<string>.Get("caching-test-update"));
        }

        [Fact]
        public void KeyWithoutLoaderCannotBeReadByKeyAlone()
        {
            Assert.Throws<CacheEntryNotFoundException>(() => CacheStore<string>.Get("caching-test-unregistered"));
        }

        [Fact]
        public void FailingLoaderIsReportedAndNothingIsCached()
        {
            string failedKey = null;
            // The handler is global; the finally block resets it so later tests do not report into
            // this closure.
            TCache.SetCacheLoaderErrorHandler(delegate(string key, Exception ex) { failedKey = key; });
            try
            {
                string value = CacheStore<string>.Get("caching-test-fails", 60, 60, delegate { throw new InvalidOperationException("down"); });

                Assert.Null(value);
                Assert.Equal("caching-test-fails", failedKey);
                // The untyped read gives null, so the failed load left no entry.
                Assert.Null(CacheStore.Get("caching-test-fails"));
            }
            finally
            {
                TCache.SetCacheLoaderErrorHandler(null);
            }
        }

        [Fact]
        public void RemoveByPatternDropsOnlyMatchingKeys()
        {
            TCache.Insert("Tags-S:1-R:a", "x", TCache.MinuteFactor);
            TCache.Insert("Tags-S:2-R:a", "y", TCache.MinuteFactor);
            TCache.Insert("Pictures-S:1", "z", TCache.MinuteFactor);

            // This is a regular expression: both Tags- keys match it, and the Pictures key does
            // not.
            TCache.RemoveByPattern("Tags\\-.*");

            Assert.Null(TCache.Get("Tags-S:1-R:a"));
            Assert.Null(TCache.Get("Tags-S:2-R:a"));
            Assert.Equal("z", TCache.Get("Pictures-S:1"));
        }

        [Fact]
        public void ZeroRefreshKeepsLoadedValueUntilRemoved()
        {
            int loads = 0;
            // Even with both times zero, the second Get does not load again; only Remove makes the
            // third Get load.
            CacheStore<string>.Get("caching-test-zero", 0, 0, delegate { loads++; return "kept"; });
            CacheStore<string>.Get("caching-test-zero", 0, 0, delegate { loads++; return "kept"; });
            Assert.Equal(1, loads);

            TCache.Remove("caching-test-zero");
            CacheStore<string>.Get("caching-test-zero", 0, 0, delegate { loads++; return "kept"; });
            Assert.Equal(2, loads);
        }
    }
}
