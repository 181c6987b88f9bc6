using CommunityServer.Components;
using CommunityServer.Points;
using Tests.Core;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// Points (022). The points system is a licensed component: on a site without the "Points"
    /// licence (every site here: licences are refused) nothing is calculated.
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class PointsTests
    {
        [Fact]
        public void RecalculatingAllPointsIsRefusedWithoutTheLicence()
        {
            using (new CoreSite())
            {
                Assert.False(PointsHelper.CalculateAllPoints());
            }
        }

        [Fact]
        public void UnlicensedModuleLeavesFavoritesAlone()
        {
            using (new CoreSite())
            {
                // Attached to the running application the module would recalculate the favourited
                // user's points through the site settings and the database; unlicensed it attaches nothing.
                new PointsModule().Init(CSApplication.Instance(), null);
                CSEvents.FavoriteAdded(new Favorite(1, 1000, 2, 3, FavoriteType.User, ApplicationType.Forum), ApplicationType.Forum);
            }
        }
    }
}
