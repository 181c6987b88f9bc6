using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// An emoticon: the code typed in a post (e.g. ":)"), the image (a path below the application
	/// root) and its text. With BracketSafe the code is replaced only when written in brackets
	/// ("[:)]"), so codes that occur in ordinary text stay as typed.
	/// </summary>
	[Serializable]
	public class Smiley
	{
		public Smiley()
		{
		}

		public Smiley(int smileyId, string smileyCode, string smileyUrl, string smileyText, bool bracketSafe)
		{
			SmileyId = smileyId;
			SmileyCode = smileyCode;
			SmileyUrl = smileyUrl;
			SmileyText = smileyText;
			BracketSafe = bracketSafe;
		}

		public int SmileyId { get; set; }
		public string SmileyCode { get; set; }
		public string SmileyUrl { get; set; }
		public string SmileyText { get; set; }
		public bool BracketSafe { get; set; }
	}
}
