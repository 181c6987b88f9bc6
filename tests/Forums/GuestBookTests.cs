/*
 * Tests a guest book's permission checks for the guest user. Each test opens a CoreSite, builds a
 * Book and either sets an Everyone permission entry or leaves it out. It then asks
 * Permissions.ValidatePermissions or GuestBookPermission.AccessCheck whether the guest may act.
 */
using CommunityServer.Components;
using CommunityServer.GuestBooks.Components;
using Tests.Core;
using Xunit;

namespace Tests.Forums
{
    // Who may read and sign a guest book: the book's role permissions (here the guest's Everyone
    // role) checked through the book's own permission rules.
    [Collection("CoreInfrastructure")]
    public class GuestBookTests
    {
        [Fact]
        public void GuestMaySignABookThatAllowsPostingButNotReply()
        {
            using (new CoreSite())
            {
                Book book = new Book();
                GuestBookPermission everyone = new GuestBookPermission();
                everyone.AllowMask = Permission.View | Permission.Post;
                book.PermissionSet[Roles.Everyone] = everyone;
                User guest = new User { Username = "Anonymous" };

                // View and Post together are granted because both bits are in the mask. Reply is
                // not in it and is refused.
                Assert.True(Permissions.ValidatePermissions(book, Permission.View | Permission.Post, guest));
                Assert.False(Permissions.ValidatePermissions(book, Permission.Reply, guest));
            }
        }

        [Fact]
        public void BookWithoutPermissionsIsClosedToGuests()
        {
            using (new CoreSite())
            {
                Book book = new Book();
                User guest = new User { Username = "Anonymous" };

                // With no role entry, nothing is granted, not even View.
                Assert.False(Permissions.ValidatePermissions(book, Permission.View, guest));
            }
        }

        [Fact]
        public void GuestWhoMayNotViewIsRefusedWithTheViewError()
        {
            using (new CoreSite())
            {
                Book book = new Book();
                User guest = new User { Username = "Anonymous" };

                // AccessCheck throws instead of returning false, and the exception type names the
                // right that failed. The last argument is null here.
                CSException e = Assert.Throws<CSException>(() => GuestBookPermission.AccessCheck(book, Permission.View, guest, null));
                Assert.Equal(CSExceptionType.AccessDeniedViewPost, e.ExceptionType);
            }
        }
    }
}
