using System;
using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Configuration;
using UserDownloadSet = CommunityServer.MediaGalleries.Components.UserDownloadSet;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Base of the file gallery's data store; the concrete class comes from the provider named
	/// "FileGalleryDataProvider" in the site configuration (the SQL data providers, 008).
	/// </summary>
	public abstract class FileGalleryDataProvider
	{
		public static readonly string FileGalleryDataProviderName = "FileGalleryDataProvider";

		private static FileGalleryDataProvider _defaultInstance = null;

		/// <summary>Null when no "FileGalleryDataProvider" is configured or it is not a FileGalleryDataProvider.</summary>
		public static FileGalleryDataProvider Instance()
		{
			if (_defaultInstance == null)
			{
				Provider dp = (Provider)CSConfiguration.GetConfig().Providers[FileGalleryDataProviderName];
				if (dp != null)
					_defaultInstance = DataProviders.CreateInstance(dp) as FileGalleryDataProvider;
			}
			return _defaultInstance;
		}

		#region Folders

		/// <summary>The site's folders by their (lower case) application key.</summary>
		public abstract Dictionary<string, Section> GetFolders(bool mergePermissions);

		/// <summary>The FileGalleryPermission of each role on the folder.</summary>
		public abstract ArrayList GetFileGalleryPermissions(int folderID);

		#endregion

		#region Entries and comments

		public abstract void CreateEntry(Entry entry);
		public abstract void UpdateEntry(Entry entry, int editedByUserID);
		public abstract void DeleteEntry(int sectionID, int threadID);
		public abstract void CreateComment(EntryComment comment);
		public abstract void DeletePost(int postID, int userID);
		public abstract Entry GetEntry(int postID, int userID);
		public abstract ThreadSet GetEntries(FileGalleryThreadQuery query);
		/// <summary>The comments (posts below the entry), oldest first.</summary>
		public abstract PostSet GetEntryComments(int postID, bool includeUnapproved);
		public abstract List<PostCategory> GetEntryCategories(int postID);
		public abstract void UpdateEntryCategories(int sectionID, int postID, string[] categories);

		#endregion

		#region Downloads and search

		public abstract UserDownloadSet GetUserDownloads(int postID, DateTime startDate, DateTime endDate, int pageIndex, int pageSize);
		public abstract void LogDownload(int postID, int userID);
		public abstract PostSet SearchReindexPosts(int setSize, int settingsID);

		#endregion
	}
}
