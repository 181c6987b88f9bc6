namespace CommunityServer.Components
{
	/// <summary>
	/// How often a site map location is expected to change (the changefreq element of a site map entry).
	/// </summary>
	public enum ChangeFreq
	{
		Always,
		Hourly,
		Daily,
		Weekly,
		Monthly,
		Yearly,
		Never
	}
}
