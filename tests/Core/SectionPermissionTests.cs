/*
 * Tests how a hub resolves a guest's rights. Each test opens a CoreSite scope and builds a Hub. It
 * then either sets a permission entry for the Everyone role and reads the merged result from
 * ResolvePermission, or checks rights through Permissions.ValidatePermissions with the hub's
 * IsPublic flag.
 */
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Xunit;

namespace Tests.Core
{
    // What a visitor may do in a section: the permissions of his roles (here the guest's Everyone
    // role), where a denied right beats an allowed one; in a hub, its membership rules.
    [Collection("CoreInfrastructure")]
    public class SectionPermissionTests
    {
        [Fact]
        public void GuestGetsWhatTheEveryoneRoleAllowsAndNotWhatItDenies()
        {
            using (new CoreSite())
            {
                Hub hub = new Hub();
                HubPermission everyone = new HubPermission();
                everyone.AllowMask = Permission.View | Permission.Read | Permission.Post;
                // Post is in both masks, while View and Read are only in the allow mask. That
                // difference is what separates the first two assertions from the third.
                everyone.DenyMask = Permission.Post;
                hub.PermissionSet[Roles.Everyone] = everyone;

                PermissionBase resolved = hub.ResolvePermission(new User { Username = "Anonymous" });

                Assert.True(resolved.GetBit(Permission.View));
                Assert.True(resolved.GetBit(Permission.Read));
                Assert.False(resolved.GetBit(Permission.Post));
                // An Everyone entry exists here, and the hub is not private. The next test shows
                // the other side: with no such entry, the hub is private.
                Assert.False(hub.IsPrivate);
            }
        }

        [Fact]
        public void SectionWithoutEveryoneEntryIsPrivate()
        {
            using (new CoreSite())
            {
                Hub hub = new Hub();
                Assert.True(hub.IsPrivate);
                // With no entry for the guest's role, the resolved allow mask is
                // Permission.Undefined and no bit is granted.
                Assert.Equal(Permission.Undefined, hub.ResolvePermission(new User { Username = "Anonymous" }).AllowMask);
            }
        }

        [Fact]
        public void GuestMayViewAndReadAPublicHubOnly()
        {
            using (new CoreSite())
            {
                User guest = new User { Username = "Anonymous" };
                Hub hub = new Hub { IsPublic = true };

                // No role entry is set in this test. The public flag gives View and Read, but Post
                // is refused even on a public hub.
                Assert.True(Permissions.ValidatePermissions(hub, Permission.View | Permission.Read, guest));
                Assert.False(Permissions.ValidatePermissions(hub, Permission.Post, guest));

                hub.IsPublic = false;
                Assert.False(Permissions.ValidatePermissions(hub, Permission.View, guest));
            }
        }
    }
}
