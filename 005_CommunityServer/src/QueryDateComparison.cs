namespace CommunityServer
{
	/// <summary>
	/// Summary description for QueryDateComparison.
	/// </summary>
	public enum QueryDateComparison : int
	{
		/// <summary>
		/// These values are the sign of the comparison result: -1, 0 or 1.
		/// </summary>
		LessThan = -1,
		EqualTo = 0,
		GreatherThan = 1,
		// names the controls (007) use: same meanings as above; appended values are new
		Equal = EqualTo,
		// names the SQL provider (008) uses: same meanings as above
		Before = LessThan,
		After = GreatherThan
	}
}
