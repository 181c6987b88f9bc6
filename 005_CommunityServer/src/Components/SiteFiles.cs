/*
 * Manages a per-site file store kept in a centralized file storage provider under one store key.
 * It uploads files after size, quota and extension checks, creates and deletes folders and files,
 * lists a folder, and reads content back. Paths arrive with the operating system's separator, and
 * MakePath converts them to the provider's separator before each provider call; MakeFolder
 * converts them back for URLs. Writes and deletes first require site file storage to be enabled in
 * configuration, but reads do not. Hidden file names from configuration are filtered out of
 * single-file lookups and folder listings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Components
{
	public static class SiteFiles
	{
		/// <summary>
		/// Store key passed to each provider lookup here; GetFileContentFromUrl also compares a
		/// file's store key to it, so only files of this store are read.
		/// </summary>
		public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.SiteFiles";
		/// <summary>
		/// Format pattern whose placeholder takes the allowed extensions joined by '|'; for example
		/// "gif,jpg" becomes ^.+\.(?:gif|jpg)$, which needs at least one character before the final
		/// dot.
		/// </summary>
		private static readonly string basePattern = "^.+\\.(?:{0})$";
		/// <summary>
		/// Built on first use and then reused for the life of the process, so later changes to the
		/// allowed extensions in configuration are not seen.
		/// </summary>
		private static Regex _validationRegex = null;

		private static Regex ValidationRegex
		{
			get
			{
				if (_validationRegex == null)
				{
					string allowedExtensions = CSContext.Current.Config.SiteFileStorageExtentensions;
					// An empty extension list yields .+, which accepts any non-empty name.
					string pattern = (allowedExtensions.Length > 0) ? string.Format(basePattern, allowedExtensions.Replace(',', '|')) : ".+";
					_validationRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
				}

				return _validationRegex;
			}
		}

		public static string AddFile(byte[] content, string folder, string fileName)
		{
			return SiteFiles.AddFile(new MemoryStream(content), content.Length, folder, fileName);
		}

		public static string AddFile(System.IO.Stream contentStream, int contentLength, string folder, string fileName)
		{
			CSConfiguration config = CSContext.Current.Config;
			
			if (!config.EnableSiteFileStorage)
				throw new CSException(CSExceptionType.SiteFileStorageNotAllowed);

			// Sizes are compared in kilobytes with integer division, so 1,500 bytes counts as 1 KB
			// and anything under 1,024 bytes counts as 0.
			if ((contentLength/1024) > config.SiteFilesMaxSize)
				throw new CSException(CSExceptionType.SiteFileQuotaExceeded, "The size of this file exceeds the maximum limit for this site.");
			
			// A quota of zero or less turns off the site-wide total check; otherwise the existing
			// total plus this file, both in kilobytes, must not exceed it.
			if (config.SiteFilesQuota > 0)
			{
				long fileSizesKBytes = GetTotalFileSize() + Convert.ToInt64(contentLength / 1024);

				if (fileSizesKBytes > config.SiteFilesQuota)
					throw new CSException(CSExceptionType.SiteFileQuotaExceeded, "The size of this file would cause the site to exceed the file size quota.");
			}

			
			// Keeps only the part after the last server separator, so a name sent as dir\photo.png
			// is stored as photo.png.
			int index = fileName.LastIndexOf(Path.DirectorySeparatorChar);
			if (index != -1)
				fileName = fileName.Substring(index + 1);

			// Runs on the stripped name, after the size checks, and throws before anything is
			// written.
			CheckFileExtension(fileName);

			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(
												SiteFiles.MakePath(folder),
												fileName,
												contentStream);
			
			// Logged only after the provider call returns; the name returned is the stripped one,
			// which may differ from the name passed in.
			EventLogs.Info(string.Format("The file {0} was uploaded to the site {1}", fileName, CSContext.Current.SiteSettings.SettingsID), "Site File Storage", 320);
			return fileName;
		}

		public static void CreateFolder(string parentFolder, string folder)
		{
			if (!CSContext.Current.Config.EnableSiteFileStorage)
				throw new CSException(CSExceptionType.SiteFileStorageNotAllowed);

			// Joins the two parts with the operating system separator first, then MakePath
			// converts the whole path for the provider.
			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddPath(MakePath(Path.Combine(parentFolder, folder)));
		}

		public static SiteFile GetFile(string folder, string fileName)
		{
			ICentralizedFile file = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(
												SiteFiles.MakePath(folder),
												fileName);
			
			// A hidden name is reported as absent, the same as a missing file.
			if (file != null && !IsFileHidden(file.FileName))
				return new SiteFile(file);

			return null;
		}

		public static List<SiteFile> GetFiles(string folder)
		{
			List<SiteFile> list = new List<SiteFile>();
			 SiteUrls urls = SiteUrls.Instance();

			// Subfolders come first in the list, each built from its last path segment, an admin
			// URL using operating-system separators, and the provider path.
			foreach (string path in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetPaths(MakePath(folder)))
			{
				list.Add(new SiteFile(MakeFolderName(path), urls.AdminFiles(MakeFolder(path)), path));
			}

			// Only files directly in the folder are listed, minus hidden names.
			foreach (ICentralizedFile cfFile in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(SiteFiles.MakePath(folder), PathSearchOption.TopLevelPathOnly))
			{
				if (!IsFileHidden(cfFile.FileName))
					list.Add(new SiteFile(cfFile));
			}

			return list;
		}

		public static void DeleteFile(string fileName)
		{
			if (!CSContext.Current.Config.EnableSiteFileStorage)
				throw new CSException(CSExceptionType.SiteFileStorageNotAllowed);

			string folder = string.Empty;
			string name = fileName;
			// Splits at the last separator: img\logo.png gives folder img and name logo.png; a
			// name with no separator is deleted from the root, which MakePath leaves as an empty
			// path.
			if (fileName.Contains(Path.DirectorySeparatorChar.ToString()))
			{
				folder = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar));
				name = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			}

			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(folder), name);
			EventLogs.Info(string.Format("The file {0} was deleted in the site {1}", fileName, CSContext.Current.SiteSettings.SettingsID), "Site File Storage", 321);
		}

		public static void DeleteFolder(string folderName)
		{
			if (!CSContext.Current.Config.EnableSiteFileStorage)
				throw new CSException(CSExceptionType.SiteFileStorageNotAllowed);

			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(folderName));
			EventLogs.Info(string.Format("The folder {0} was deleted in the site {1}", folderName, CSContext.Current.SiteSettings.SettingsID), "Site File Storage", 321);
		}

		/// <summary>
		/// Sums the byte lengths of files under all paths and returns kilobytes, the unit AddFile
		/// compares against the quota; the remainder is dropped.
		/// </summary>
		public static long GetTotalFileSize()
		{
			long total = 0;

			foreach (ICentralizedFile f in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(PathSearchOption.AllPaths))
			{
				total += f.ContentLength;
			}

			return total / 1024;
		}

		/// <summary>
		/// Unlike GetTotalFileSize, this returns bytes, and only for files under the given provider
		/// path and its subpaths.
		/// </summary>
		internal static long GetTotalFileSizeForCfsPath(string cfsPath)
		{
			long total = 0;
			foreach (ICentralizedFile f in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(cfsPath, PathSearchOption.AllPaths))
			{
				total += f.ContentLength;
			}
			return total;
		}

		/// <summary>
		/// Returns everything before the last separator, or an empty string for null, blank or
		/// single-level folders, so a top-level folder's parent is the root.
		/// </summary>
		public static string GetParentFolder(string folder)
		{
			string parentFolder = string.Empty;
			if (folder != null && folder.Trim().Length > 0)
			{
				int index = folder.LastIndexOf(Path.DirectorySeparatorChar);
				if (index != -1)
					parentFolder = folder.Substring(0, index);
			}
			return parentFolder;
		}

		/// <summary>
		/// Decodes a URL value into a folder, returning an empty string (the root) when it starts
		/// with a separator, dot, dollar, tilde or pipe, or holds any character the platform
		/// reports as invalid in a path.
		/// </summary>
		public static string GetFolderFromUrl(string folderQS)
		{
			string folder = Globals.UrlDecode(folderQS.Trim());

			if (folder.Length > 0)
			{
				string[] invalidPrefixes = new string[] { "/", @"\", ".", "$", "~", "|"};
				foreach (string invalidPrefix in invalidPrefixes)
					if (folder.StartsWith(invalidPrefix, StringComparison.InvariantCultureIgnoreCase))
						return string.Empty;

				foreach (char invalidPathChar in Path.GetInvalidPathChars())
					if (folder.IndexOf(invalidPathChar) != -1)
						return string.Empty;
			}

			return folder;
		}

		public static string GetImageThumbnail(string folder, string fileName, int maxThumbnailSize)
		{
			SiteFile sf = GetFile(folder, fileName);

			if (sf != null)
			{
				string maxHeightStyle;

				CSContext context = CSContext.Current;

				// Browsers identified as IE below major version 7 get fixed height and width
				// attributes; all others get max-height and max-width styles capping both sides.
				if (context.Context != null
					&& context.Context.Request.Browser.IsBrowser("IE")
					&& context.Context.Request.Browser.MajorVersion < 7)
				{
					maxHeightStyle = "height=\"" + maxThumbnailSize.ToString() + "\" width=\"" + maxThumbnailSize.ToString() + "\"";
				}
				else
				{
					maxHeightStyle = " style=\"max-height:" + maxThumbnailSize.ToString() + "px; max-width:" + maxThumbnailSize.ToString() + "px\"";
				}

				return string.Format(
					"<img src=\"{0}\" {1} alt=\"{2}\" border=\"0\" align=\"absmiddle\" />",
					sf.URL,
					maxHeightStyle,
					fileName);
			}
			else
			{
				// Reached when GetFile finds nothing or the file is hidden.
				return string.Empty;
			}
		}

		public static byte[] GetFileContentFromUrl(string url)
		{

			// The static lookup resolves the URL without regard to store, which is why the key
			// check below is needed.
			ICentralizedFile file = CentralizedFileStorageProvider.GetCentralizedFileByUrl(url);

			// Returns null for unknown URLs and for files belonging to another store key.
			if (file == null || file.FileStoreKey != CENTRALIZED_FILE_STORAGE_PROVIDER_KEY)
				return null;

			byte[] buffer;
			using (Stream stream = file.OpenReadStream())
			{
				buffer = new byte[stream.Length];
				stream.Read(buffer, 0, buffer.Length);
				stream.Close();
			}
			
			return buffer;
		}

		private static void CheckFileExtension(string fileName)
		{
			// Administrators skip the extension check; for others a mismatch throws with a message
			// listing the allowed extensions separated by comma and space.
			if (!CSContext.Current.User.IsAdministrator && !ValidationRegex.IsMatch(fileName))
			{
				throw new CSException(CSExceptionType.FileTypeNotValid, string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", CSContext.Current.Config.SiteFileStorageExtentensions.Split(new char[] { ',' }))));
			}
		}

		private static bool IsFileHidden(string fileName)
		{
			// The configured list is comma-separated and each entry is compared as a whole file
			// name, ignoring case; entries are not trimmed, so a space after a comma becomes part
			// of the next name.
			string[] hiddenFiles = CSContext.Current.Config.SiteFileStorageHiddenFiles.Split(new char[] { ',' });
			if (hiddenFiles != null && hiddenFiles.Length > 0)
			{
				foreach (string hiddenFile in hiddenFiles)
				{
					if (string.Compare(hiddenFile, fileName, StringComparison.InvariantCultureIgnoreCase) == 0)
						return true;
				}
			}
			return false;
		}

		#region PathMethods

		/// <summary>
		/// Converts operating-system separators to the provider's separator; each provider path
		/// built in this class goes through it.
		/// </summary>
		private static string MakePath(string folder)
		{
			return folder.Replace(Path.DirectorySeparatorChar, CentralizedFileStorageProvider.DirectorySeparator);
		}

		private static string MakeFolder(string path)
		{
			return path.Replace(CentralizedFileStorageProvider.DirectorySeparator, Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Returns the last segment of a provider path, or the whole path when it has no separator.
		/// </summary>
		private static string MakeFolderName(string path)
		{
			int offset = path.LastIndexOf(CentralizedFileStorageProvider.DirectorySeparator);
			
			if (offset >= 0)
				return path.Substring(offset+1);

			return path;
		}
		#endregion
	}
}
