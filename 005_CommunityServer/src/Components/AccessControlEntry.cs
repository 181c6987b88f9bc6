namespace CommunityServer.Components
{	
	/// <summary>
	/// Indicates whether a Permission should be allowed, denied, or not set at all (and thus to use the default).
	/// </summary>
	public enum AccessControlEntry : int
	{
		/// <summary>
		/// 0, NotSet
		/// </summary>
		NotSet = 0,
		/// <summary>
		/// 1, Allow
		/// </summary>
		Allow = 1,
		/// <summary>
		/// 2, Deny
		/// </summary>
		Deny = 2,
		// the wikis (033) use it: takes a bit out of both the allow and the deny mask
		Clear = 3
	}
}
