/*
 * Tests settings held on a User. These are the hidden-section and excluded-language lists (a
 * repeated add changes nothing), the anonymous check by user name, and the rule for who may start
 * a conversation with whom.
 */
using CommunityServer.Components;
using Xunit;

namespace Tests.Core
{
    // Per-user settings kept in the user's extended attributes.
    public class UserSettingsTests
    {
        [Fact]
        public void UserHidesAndShowsSectionsAgain()
        {
            User user = new User { UserID = 4, Username = "ann" };

            user.AddSectionFilter(12);
            user.AddSectionFilter(30);
            // Adding 12 a second time changes nothing. The list keeps the order of first insertion
            // and holds each ID once.
            user.AddSectionFilter(12);
            Assert.Equal(new[] { 12, 30 }, user.SectionIgnoreFilter);

            user.RemoveSectionFilter(12);
            Assert.Equal(new[] { 30 }, user.SectionIgnoreFilter);
        }

        [Fact]
        public void LanguageFilterNamesTheExcludedLanguagesOnce()
        {
            User user = new User { Username = "ann" };
            user.AddFilterLanguageToExclude("de");
            user.AddFilterLanguageToExclude("fr");
            user.AddFilterLanguageToExclude("de");

            // The cache key joins the excluded codes with commas in the order they were first
            // added, so "de", added twice, appears once.
            Assert.Equal("de,fr", user.FilterLanguagesCacheKey);

            user.ClearFilterLanguagesToExclude();
            Assert.Empty(user.FilterLanguageKeysToExclude);
        }

        [Fact]
        public void AnonymousIsTheUserNamedAnonymous()
        {
            // The name check ignores case, so "anonymous" counts just as "Anonymous" does in the
            // other tests.
            Assert.True(new User { Username = "anonymous" }.IsAnonymous);
            Assert.False(new User { Username = "ann" }.IsAnonymous);
        }

        [Fact]
        public void ConversationsFollowTheOtherUsersSetting()
        {
            User ann = new User { UserID = 1, Username = "ann" };
            User bob = new User { UserID = 2, Username = "bob" };

            // A new user's EnableStartConversations setting lets others start a conversation.
            // Setting it to None on the receiving user shuts them out.
            Assert.True(ann.CanStartConversationWith(bob));

            bob.EnableStartConversations = UserContactType.None;
            Assert.False(ann.CanStartConversationWith(bob));

            // Nobody starts one with himself or as a guest.
            Assert.False(ann.CanStartConversationWith(ann));
            Assert.False(new User { Username = "Anonymous" }.CanStartConversationWith(ann));
        }
    }
}
