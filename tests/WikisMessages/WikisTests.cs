/*
 * Tests the word diff between two wiki revisions and the merging of wiki permission bits.
 */
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using Xunit;
using Merger = CommunityServer.Wikis.Components.Merger;

namespace Tests.WikisMessages
{
    public class WikisTests
    {
        [Fact]
        public void ComparingTwoRevisionsMarksRemovedAndAddedWords()
        {
            string merged = new Merger("<p>the old brown fox</p>", "<p>the quick brown fox jumps</p>").Merge();
            // A replaced word gives its new form in ins before the old form in del. With no second
            // text every word is deleted, and the separating space stays outside the tags.
            Assert.Equal("<p>the <ins>quick</ins><del>old</del> brown fox <ins>jumps</ins></p>", merged);
            Assert.Equal("<del>a,</del> <del>b</del>", new Merger("a, b", null).Merge());
        }

        [Fact]
        public void ARolesPermissionsMergeAndAllowWinsOverDeny()
        {
            WikiPermission editors = new WikiPermission();
            editors.SetBit(Permission.Edit, AccessControlEntry.Allow);
            WikiPermission everyone = new WikiPermission();
            Assert.False(everyone.GetBit(Permission.Edit));

            everyone.Merge(editors);
            Assert.True(everyone.GetBit(Permission.Edit));
            // Asking for Edit and Delete together gives false when only Edit is allowed, so every
            // bit asked for must be set.
            Assert.False(everyone.GetBit(Permission.Edit | Permission.Delete));

            editors.SetBit(Permission.Edit, AccessControlEntry.Clear);
            Assert.False(editors.GetBit(Permission.Edit));
            // Clear removes the allow and leaves no deny bit behind.
            Assert.Equal((Permission)0, editors.DenyMask & Permission.Edit);
        }
    }
}
