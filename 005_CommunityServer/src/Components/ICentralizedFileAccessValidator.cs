namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for ICentralizedFileAccessValidator.
	/// </summary>
	public interface ICentralizedFileAccessValidator
	{
		/// <summary>
		/// Decides per store, folder path and file name whether the current user may read the file.
		/// </summary>
		bool CurrentUserHasAccess(string fileStoreKey, string path, string fileName);
	}
}
