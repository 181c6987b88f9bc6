using System;
using System.Collections;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The poll of a post with its answers, vote totals and voters. The question, description,
	/// expiry and answers come from the post; the data provider's GetPoll fills the totals and the
	/// Voters table (user ID to answer ID).
	/// </summary>
	public class PollSummary
	{
		private int postID;
		private string question;
		private string description;
		private DateTime expirationDate;
		private List<PollItem> answers;
		private Hashtable voters = new Hashtable();

		public PollSummary(Post post)
		{
			postID = post.PostID;
			question = post.PollTitle;
			description = post.PollDescription;
			expirationDate = post.PollExpirationDate;
			answers = post.GetPollItems();
		}

		public int PostID
		{
			get { return postID; }
		}

		public string Question
		{
			get { return question; }
		}

		public string Description
		{
			get { return description; }
		}

		public DateTime ExpirationDate
		{
			get { return expirationDate; }
		}

		/// <summary>
		/// A poll without an expiration date (MinValue) never expires.
		/// </summary>
		public bool PollExpires
		{
			get { return expirationDate > DateTime.MinValue; }
		}

		public bool IsExpired
		{
			get { return PollExpires && expirationDate < DateTime.Now; }
		}

		public List<PollItem> Answers
		{
			get { return answers; }
		}

		/// <summary>
		/// User ID (int) to the answer ID (string) the user chose.
		/// </summary>
		public Hashtable Voters
		{
			get { return voters; }
		}

		public PollItem GetPollItemByAnswerID(string answerID)
		{
			foreach (PollItem item in answers)
			{
				if (item.AnswerID == answerID)
					return item;
			}
			return null;
		}

		public bool HasVoted(int userID)
		{
			return voters.ContainsKey(userID);
		}

		/// <summary>
		/// The vote of the user, or null when he has not voted.
		/// </summary>
		public PollVote GetUserVote(int userID)
		{
			if (!HasVoted(userID))
				return null;

			return new PollVote(this, userID, (string)voters[userID]);
		}

		/// <summary>
		/// One page of the votes, ordered by user ID.
		/// </summary>
		public PollVoteSet GetUserVotes(int pageIndex, int pageSize)
		{
			List<int> userIDs = new List<int>();
			foreach (int userID in voters.Keys)
				userIDs.Add(userID);
			userIDs.Sort();

			PollVoteSet set = new PollVoteSet();
			set.TotalRecords = userIDs.Count;

			long first = (long)pageIndex * pageSize;
			for (long i = first; i < userIDs.Count && i < first + pageSize; i++)
				set.PollVotes.Add(new PollVote(this, userIDs[(int)i], (string)voters[userIDs[(int)i]]));

			return set;
		}
	}
}
