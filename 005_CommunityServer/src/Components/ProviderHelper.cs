namespace CommunityServer.Components
{
	/// <summary>
	/// What the SQL data providers share: the site (settings) that the current request's queries are scoped to.
	/// </summary>
	public class ProviderHelper
	{
		private static readonly ProviderHelper instance = new ProviderHelper();

		public static ProviderHelper Instance()
		{
			return instance;
		}

		/// <summary>
		/// The SettingsID of the site that the current CSContext serves.
		/// </summary>
		public int GetSettingsID()
		{
			return CSContext.Current.SettingsID;
		}
	}
}
