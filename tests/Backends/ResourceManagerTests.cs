/*
 * Checks the pool list a pool collection hands out: it is empty until it is filled from a search,
 * or built directly from the given ids.
 */
using System;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Xunit;

namespace Tests.Backends
{
    public class ResourceManagerTests
    {
        [Fact]
        public void PoolListHasNoItemsUntilTheCollectionIsFilled()
        {
            PoolDataList list = new PoolCollection(new SearchObject()).PoolDataList;
            Assert.Null(list.items);
            Assert.Equal(0, list.totalCount);
        }

        [Fact]
        public void PoolsGivenByIdKeepTheirOrderAndRepeats()
        {
            // The ids are kept as given, the repeated 3 included, and the total is their count.
            PoolDataList list = new PoolCollection(3, 3, 5).PoolDataList;
            Assert.Equal(new[] { 3, 3, 5 }, Array.ConvertAll(list.items, p => p.id));
            Assert.Equal(3, list.totalCount);
        }
    }
}
