/*
 * Tests messaging helpers: whether a user counts as having read a conversation, sorting message
 * collections by a property given by name, and the argument checks on logging an activity and on
 * sending or replying to a conversation message. Users are built with only an id and a name.
 */
using System;
using System.Collections.ObjectModel;
using CommunityServer.Components;
using CommunityServer.Messages;
using CommunityServer.Messages.Common;
using Xunit;

namespace Tests.WikisMessages
{
    public class MessagesTests
    {
        // Messages take their author from the current platform context: these run outside a
        // site, on an empty context (no site settings, no signed-in user).
        public MessagesTests()
        {
            CSContext.CreateEmptyContext();
        }

        private static User Member(int id, string name)
        {
            return new User { UserID = id, Username = name };
        }

        [Fact]
        public void ConversationCountsAsReadOnlyForParticipantsWhoReadIt()
        {
            Conversation conversation = new Conversation();
            User reader = Member(5, "ann");
            User other = Member(6, "bob");
            Assert.False(MessagingFormatter.HasRead(conversation, reader));

            // A separate User object with the same id and name counts as a reader, so HasRead does
            // not compare references.
            conversation.ParticipantsRead.Add(Member(5, "ann"));
            Assert.True(MessagingFormatter.HasRead(conversation, reader));
            Assert.False(MessagingFormatter.HasRead(conversation, other));
            // A user named "Anonymous" counts as having read the conversation without being in
            // ParticipantsRead.
            Assert.True(MessagingFormatter.HasRead(conversation, new User { Username = "Anonymous" }));
        }

        [Fact]
        public void MessagesSortByAPropertyInEitherOrder()
        {
            ProfileMessage older = new ProfileMessage { Subject = "older", DateCreated = new DateTime(2008, 1, 1) };
            ProfileMessage newer = new ProfileMessage { Subject = "newer", DateCreated = new DateTime(2008, 2, 1) };
            Collection<ProfileMessage> messages = new Collection<ProfileMessage> { older, newer };

            // The property is passed by name as a string; both orders are sorted from the same
            // input collection.
            Collection<ProfileMessage> newestFirst = CollectionHelper.SortCollection(messages, "DateCreated", SortOrder.Descending);
            Assert.Equal(new[] { "newer", "older" }, new[] { newestFirst[0].Subject, newestFirst[1].Subject });

            Collection<ProfileMessage> oldestFirst = CollectionHelper.SortCollection(messages, "DateCreated", SortOrder.Ascending);
            Assert.Equal("older", oldestFirst[0].Subject);
        }

        [Fact]
        public void ActivityNeedsAnAuthorBodyTypeAndAHubAboveZero()
        {
            ActivityMessage message = new ActivityMessage(ActivityMessageType.NewUser);
            message.Body = "joined";
            // Body is set and the author is not, so the null argument is the author.
            Assert.Throws<ArgumentNullException>(() => message.LogActivity());

            message.Author = Member(5, "ann");
            // Once an author is set, a hub id of 0 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => message.LogActivity(0));
        }

        [Fact]
        public void ConversationNeedsRealParticipants()
        {
            ConversationMessage message = new ConversationMessage { Author = Member(5, "ann"), Body = "hi" };
            // Each of the three calls is checked on its own: a null user, a user id of 0, and a
            // null conversation to reply to.
            Assert.Throws<ArgumentNullException>(() => message.SendTo((User)null));
            Assert.Throws<ArgumentOutOfRangeException>(() => message.SendTo(0));
            Assert.Throws<ArgumentNullException>(() => message.ReplyTo(null));
        }
    }
}
