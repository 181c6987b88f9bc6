/*
 * Holds one vote: the poll, the voter's ID and the chosen answer ID. The User is loaded on first
 * access and cached, and Username, ViewUserURL, UserEmail and UserDisplayName all read through it.
 * Answer looks up the poll item again on each call.
 */
namespace CommunityServer.Components
{
	public class PollVote
	{
        private PollSummary poll;
        private int userID;
        private string answerID;

        private User user;
      
        public PollVote(PollSummary poll, int userID, string answerID)
        {
            this.poll = poll;
            this.userID = userID;
            this.answerID = answerID;
        }
        
        public string AnswerID
        {
            get { return answerID; }
        }

        public string Answer
        {
            get
            {
                // The answer text is found through the poll each time and is not stored.
                PollItem item = poll.GetPollItemByAnswerID(this.AnswerID);

                return item.Answer;
            }
        }

        public int UserID
        {
            get { return userID; }
        }
        

        public User User
        {
            get
            {
                // The user is fetched once per vote and then reused.
                if (user == null)
                {
                    user = Users.GetUser(this.UserID, false);
                }

                return user;
            }
        }

        public string Username
        {
            get
            {
                return this.User.Username;
            }
        }

        public string ViewUserURL
        {
            get
            {
                // The profile URL is built from the username, so it also triggers the user lookup.
                return SiteUrls.Instance().UserProfile(User.Username);
            }
        }

        public string UserEmail
        {
            get
            {
                return this.User.Email;
            }
        }

        public string UserDisplayName
        {
            get
            {
                return this.User.DisplayName;
            }
        }

      
	}
}
