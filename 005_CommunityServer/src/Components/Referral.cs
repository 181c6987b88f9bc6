using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page that linked to a post: its url, title, how often visitors came from it and when last.
	/// </summary>
	[Serializable]
	public class Referral
	{
		public int ReferralID { get; set; }
		public int SettingsID { get; set; }
		public int SectionID { get; set; }
		public int PostID { get; set; }
		public string Title { get; set; }
		public string Url { get; set; }
		public int Hits { get; set; }
		public DateTime LastDate { get; set; }
	}
}
