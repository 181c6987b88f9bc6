using System.Collections;

namespace CommunityServer.Components
{
	#region PollVoteSet Implementation

	/// <summary>
	/// PollVoteSet contains a list of PollVote objects and has properties for
	/// pagination and support for returning the total number of records.
	/// </summary>
	public class PollVoteSet 
	{
		/// <summary>
		/// The total across all pages, which can be larger than PollVotes.Count for a single page.
		/// </summary>
		private int totalRecords = 0;
		public int TotalRecords
		{
			get { return totalRecords; }
			set { totalRecords = value; }
		}

		private ArrayList pollVotes = new ArrayList ();
		public ArrayList PollVotes
		{
			get { return pollVotes; }
		}

		public bool HasResults
		{
			get
			{
				if ( pollVotes.Count > 0 )
					return true;
				else
					return false;
			}
		}
	}
	#endregion
}
