namespace CommunityServer.Components
{
	/// <summary>
	/// Indicates type of data provider action.
	/// </summary>
	public enum DataProviderAction
	{
		/// <summary>
		/// NotSet comes last, so its value is 3, not 0.
		/// </summary>
		Create, 
		Update, 
		Delete, 
		NotSet,
		// the name the SQL provider (008) uses for an update that sends its new values
		Save = Update
	}
}
