namespace CommunityServer.Discussions.Components
{

	#region ThreadNavigationType

	/// <summary>
	/// Specifies the navigation type.
	/// </summary>
	public enum ThreadNavigationType
	{
		/// <summary>
		/// Find previous thread.
		/// </summary>
		Previous,
		/// <summary>
		/// Find next thread.
		/// </summary>
		Next
	}

	#endregion
}
