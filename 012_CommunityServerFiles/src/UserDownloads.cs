using System;
using CommunityServer.Files;
using CommunityServer.Components;
using CommunityServer.Files.Components;
using UserDownloadSet = CommunityServer.MediaGalleries.Components.UserDownloadSet;

namespace CommunityServer.Files
{
	/// <summary>
	/// Class for retrieving and logging user file downloads.
	/// </summary>
	public class UserDownloads
	{

		/// <summary>
		/// Only static members; the private constructor blocks instantiation.
		/// </summary>
		private UserDownloads() {}

		/// <summary>
		/// Returns a list of users who downloaded a file from the system.
		/// </summary>
		/// <param name="postID">ID of the file.</param>
		/// <param name="startDate">Start date of when the file was downloaded.</param>
		/// <param name="endDate">End date of when the file was download.</param>
		/// <param name="pageIndex">Index of the page</param>
		/// <param name="pageSize">Number of records per page.</param>
		/// <returns></returns>
		public static UserDownloadSet GetUserDownloads(int postID, DateTime startDate, DateTime endDate, int pageIndex, int pageSize)
		{
			FileGalleryDataProvider dp = FileGalleryDataProvider.Instance();
			return dp.GetUserDownloads(postID, startDate, endDate, pageIndex, pageSize);
		}

		/// <summary>
		/// The provider takes postID first, so the argument order is swapped on purpose relative to
		/// this method's signature.
		/// </summary>
		public static void LogDownload(int userID, int postID)
		{
			FileGalleryDataProvider dp = FileGalleryDataProvider.Instance();
			dp.LogDownload(postID, userID);
		}
	}
}
