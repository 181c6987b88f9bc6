using System;
using System.Globalization;
using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// Users' uploaded avatars, resized to the site's avatar size and kept in the centralized file
	/// storage, one folder per user.
	/// </summary>
	public static class Avatars
	{
		public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.Avatars";

		private static string MakeCfsPath(int userID)
		{
			return CentralizedFileStorageProvider.MakePath(new string[] { userID.ToString(CultureInfo.InvariantCulture) });
		}

		/// <summary>
		/// Replaces the user's avatar with the uploaded image and gives its address ("~/..." inside
		/// the application); an empty upload changes nothing and gives an empty string.
		/// </summary>
		public static string UpdateAvatar(int userID, Stream postedFile)
		{
			if (postedFile == null || postedFile.Length <= 0)
				return string.Empty;

			DeleteAvatar(userID);

			SiteSettings settings = CSContext.Current.SiteSettings;
			string fileExtension;
			ICentralizedFile cfile;
			// Each upload gets a new file name, and so a new address no browser has cached.
			using (MemoryStream stream = Globals.ResizeImage(postedFile, settings.AvatarHeight, settings.AvatarWidth, out fileExtension))
				cfile = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakeCfsPath(userID), DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture) + "." + fileExtension, stream);

			string fileUrl = CentralizedFileStorageProvider.GetGenericDownloadUrl(cfile);
			if (!string.IsNullOrEmpty(Globals.ApplicationPath))
			{
				string rawFileUrl = Globals.FullPath(fileUrl);
				string applicationPath = Globals.FullPath(Globals.ApplicationPath);
				if (rawFileUrl.StartsWith(applicationPath))
					fileUrl = "~" + rawFileUrl.Substring(applicationPath.Length);
			}
			else if (fileUrl.StartsWith("/"))
			{
				fileUrl = "~" + fileUrl;
			}
			return fileUrl;
		}

		public static void DeleteAvatar(int userID)
		{
			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(userID));
		}
	}
}
