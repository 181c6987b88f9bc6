/*
 * Tests the poll carried by a post. PostWithPoll builds a HubPage with a title, a description and
 * a list of answers, and a PollSummary built from that post exposes the question, the answers with
 * their IDs, the voters and the expiry state. No voting call is made here: the tests fill the
 * Voters map and raise an answer's total by hand. The other tests edit the answer list on the post
 * directly, copy one post's poll onto another, and page through the voter list.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Xunit;

namespace Tests.Core
{
    // A poll rides on a post (its extended attributes); PollSummary tallies it for display.
    public class PollTests
    {
        /// <summary>
        /// Each answer gets display order 0, 1, 2... in the order given and an empty ID.
        /// AddPollItem then assigns the IDs the tests see, such as "1" and "2" for two answers.
        /// </summary>
        private static HubPage PostWithPoll(params string[] answers)
        {
            HubPage post = new HubPage();
            post.PostID = 7;
            post.HasPoll = true;
            post.PollTitle = "Lunch?";
            post.PollDescription = "Pick one";
            int order = 0;
            foreach (string answer in answers)
                post.AddPollItem(new PollItem(string.Empty, answer, order++));
            return post;
        }

        [Fact]
        public void PollOnPostListsAnswersAndRecordsOneVotePerUser()
        {
            HubPage post = PostWithPoll("Pizza", "Soup");

            PollSummary poll = new PollSummary(post);
            Assert.Equal("Lunch?", poll.Question);
            Assert.Equal(new[] { "Pizza", "Soup" }, poll.Answers.ConvertAll(a => a.Answer).ToArray());
            // IDs count from 1 in answer order. They do not follow the 0-based display order
            // passed in.
            Assert.Equal(new[] { "1", "2" }, poll.Answers.ConvertAll(a => a.AnswerID).ToArray());

            // As the data provider fills it: user 5 chose answer 2.
            poll.Voters[5] = "2";
            // Writing to Voters does not change the answer's Total. The count is raised in a
            // separate step, and both steps are needed for the assertions below.
            poll.GetPollItemByAnswerID("2").Increment();

            Assert.True(poll.HasVoted(5));
            Assert.False(poll.HasVoted(6));
            Assert.Equal("Soup", poll.GetUserVote(5).Answer);
            // A user who is not in Voters gets null back, not an exception.
            Assert.Null(poll.GetUserVote(6));
            Assert.Equal(1, poll.GetPollItemByAnswerID("2").Total);
        }

        [Fact]
        public void RemovedAnswerLeavesTheOthersInOrderAndItsIdIsReused()
        {
            HubPage post = PostWithPoll("A", "B", "C");
            post.RemovePollItem(post.GetPollItems()[0]);

            Assert.Equal(new[] { "B", "C" }, post.GetPollItems().ConvertAll(a => a.Answer).ToArray());

            // A new answer inserted at the top takes the lowest free ID.
            PollItem added = new PollItem(string.Empty, "D", 0);
            post.AddPollItem(added);
            // With "A" removed, the new answer takes A's former ID "1". Its order of 0 places it
            // ahead of B and C.
            Assert.Equal("1", added.AnswerID);
            Assert.Equal(new[] { "D", "B", "C" }, post.GetPollItems().ConvertAll(a => a.Answer).ToArray());
        }

        [Fact]
        public void PollWithoutExpirationDateNeverExpires()
        {
            HubPage post = PostWithPoll("A");
            // DateTime.MinValue means no expiration date, so both PollExpires and IsExpired are
            // false.
            post.PollExpirationDate = DateTime.MinValue;
            Assert.False(new PollSummary(post).PollExpires);
            Assert.False(new PollSummary(post).IsExpired);

            // A date one day in the past is enough to make IsExpired true.
            post.PollExpirationDate = DateTime.Now.AddDays(-1);
            Assert.True(new PollSummary(post).IsExpired);
        }

        [Fact]
        public void CopiedPollReplacesTheOldOne()
        {
            HubPage source = PostWithPoll("X", "Y");
            HubPage target = PostWithPoll("Old");

            // The copy replaces the target's single answer "Old" instead of appending to it, and
            // it brings the title along.
            target.CopyPollDataFrom(source);

            Assert.Equal(new[] { "X", "Y" }, target.GetPollItems().ConvertAll(a => a.Answer).ToArray());
            Assert.Equal("Lunch?", target.PollTitle);
        }

        [Fact]
        public void VoteReportPagesVotersByUserId()
        {
            PollSummary poll = new PollSummary(PostWithPoll("A", "B"));
            poll.Voters[9] = "1";
            poll.Voters[3] = "2";
            poll.Voters[5] = "1";

            // Of the three voters, this page holds one vote, from user 9, the highest ID.
            // TotalRecords still counts all three.
            PollVoteSet page = poll.GetUserVotes(1, 2);

            Assert.Equal(3, page.TotalRecords);
            Assert.Single(page.PollVotes);
            Assert.Equal(9, ((PollVote)page.PollVotes[0]).UserID);
        }
    }
}
