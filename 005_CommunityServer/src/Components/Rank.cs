namespace CommunityServer.Components
{
	/// <summary>
	/// A rank members reach by their post count (between PostingCountMinimum and PostingCountMaximum).
	/// </summary>
	public class Rank
	{
		public Rank()
		{
			RankId = -1;
			RankName = string.Empty;
			RankIconUrl = string.Empty;
		}

		public int RankId { get; set; }

		public string RankName { get; set; }

		public int PostingCountMinimum { get; set; }

		public int PostingCountMaximum { get; set; }

		public string RankIconUrl { get; set; }

		public int SettingsID { get; set; }
	}
}
