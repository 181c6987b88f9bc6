/*
 * Stores each user's files and folders in a centralized file storage provider. Each user's root is
 * built by padding the user ID to ten digits and splitting it into five two-digit path segments.
 * Public methods take folder paths that use the platform separator. MakeCfsPath converts them into
 * provider paths, and MakeFolderPath removes the user prefix from provider paths coming back.
 * Uploads first run CheckFileQuota, which also checks that storage is enabled, then strip any path
 * from the name and check the extension before writing. Writes and deletes raise the before and
 * after user-file or user-folder events around the provider call. The Filter overloads sort and
 * page lists that have already been loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
    public static class UserFiles
    {
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.UserFiles";

        static Regex _validationRegex;
        static Regex ValidationRegex
        {
            get
            {
                // The regex is built from the site settings seen on the first call and then kept
                // in a static field, so later changes to the extension list do not rebuild it. For
                // example, "jpg,gif" becomes ^.+\.(?:jpg|gif)$, matched without regard to case. An
                // empty list becomes .+, which accepts any non-empty name. List entries are placed
                // into the pattern without escaping.
                if (_validationRegex == null)
                {
                    string fileTypes = CSContext.Current.SiteSettings.UserFileStorageExtensions;
                    string expression = fileTypes.Length > 0 ? String.Format(@"^.+\.(?:{0})$", fileTypes.Replace(',', '|')) : @".+";

                    _validationRegex = new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                }
                return _validationRegex;
            }
        }

        /// <summary>
        /// Gets a user file by path.
        /// </summary>
        /// <param name="userID">ID of the user associated with the file.</param>
        /// <param name="path">Path to the file (including name)</param>
        /// <returns></returns>
        /// <exception cref="CSException">Thrown with CSExceptionType.FileNotFound if the file is not found.</exception>
        public static UserFile GetUserFile(int userID, string path)
        {
            // One leading separator is removed and the rest is split at the last separator. Taking
            // \ as the separator, "\docs\img\a.png" becomes folder path "docs\img" and name
            // "a.png". A bare name gets an empty folder path, which is the user's root.
            if (path.StartsWith(Path.DirectorySeparatorChar.ToString()))
                path = path.Substring(1);

            string fileName;
            if (path.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                fileName = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
            }
            else
            {
                fileName = path;
                path = String.Empty;
            }

            // get the actual file

            ICentralizedFile result = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(MakeCfsPath(userID, path), fileName);

            // A null result from the provider becomes a FileNotFound exception, so callers never
            // receive null.
            if (result != null)
                return new UserFile(userID, path, result);
            throw new CSException(CSExceptionType.FileNotFound);
        }

        public static List<UserFile> GetUserFiles(int userID)
        {
            return GetUserFiles(GetUserFolder(userID));
        }

        public static List<UserFile> GetUserFiles(UserFolder folder)
        {
            List<UserFile> output = new List<UserFile>();
            // Only files directly in the folder are listed. Each provider path is mapped back to a
            // user-relative folder path.
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(MakeCfsPath(folder.UserID, folder.Path), PathSearchOption.TopLevelPathOnly))
            {
                output.Add(new UserFile(folder.UserID, MakeFolderPath(file.Path), file));
            }
            return output;
        }

        /// <summary>
        /// Returns null if this is the top-level folder.
        /// </summary>
        /// <param name="folder"></param>
        public static UserFolder GetParentUserFolder(UserFolder folder)
        {
            // Returns null for the root. A single-segment path such as "docs" has the root as its
            // parent, and "docs\img" gives "docs".
            if (string.IsNullOrEmpty(folder.Path))
                return null; // already top-level
            if (!folder.Path.Contains(Path.DirectorySeparatorChar.ToString()))
                return GetUserFolder(folder.UserID);
            return GetUserFolder(folder.UserID, folder.Path.Substring(0, folder.Path.LastIndexOf(Path.DirectorySeparatorChar)));
        }

        public static UserFolder GetUserFolder(int userID)
        {
            return GetUserFolder(userID, String.Empty);
        }

        public static UserFolder GetUserFolder(int userID, string path)
        {
            // One trailing and one leading separator are removed. The name is the last segment, so
            // an empty path gives the root with empty name and path.
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path = path.Substring(0, path.Length - 1);
            if (path.StartsWith(Path.DirectorySeparatorChar.ToString()))
                path = path.Substring(1);

            string name;
            if (path.Contains(Path.DirectorySeparatorChar.ToString()))
                name = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            else
                name = path;

            return new UserFolder(userID, name, path);
        }

        public static List<UserFolder> GetUserFolders(int userID)
        {
            return GetUserFolders(GetUserFolder(userID));
        }
        public static List<UserFolder> GetUserFolders(UserFolder folder)
        {
            List<UserFolder> output = new List<UserFolder>();
            foreach (string path in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetPaths(MakeCfsPath(folder.UserID, folder.Path)))
            {
                // A top-level folder's path has no separator, so its name is the whole path.
                string folderPath = MakeFolderPath(path);
                string folderName = folderPath;
                if (folderPath.Contains(Path.DirectorySeparatorChar.ToString()))
                    folderName = folderPath.Substring(folderPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                output.Add(new UserFolder(folder.UserID, folderName, folderPath));
            }
            return output;
        }

        /// <summary>
        /// Adds or updates an existing file if one exists at the specified path+name.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="fileName"></param>
        /// <param name="contentStream"></param>
        public static UserFile AddUpdateUserFile(int userID, string fileName, Stream contentStream)
        {
            return AddUpdateUserFile(userID, fileName, contentStream, GetUserFolder(userID));
        }

        /// <summary>
        /// Adds or updates an existing file if one exists at the specified path+name.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="fileName"></param>
        /// <param name="contentStream"></param>
        public static UserFile AddUpdateUserFile(int userID, string fileName, Stream contentStream, UserFolder folder)
        {
            // The quota check comes first because it also throws UserFileStorageNotAllowed when
            // storage is disabled. That makes it the only place the add methods check the enable
            // flag.
            CheckFileQuota(userID, contentStream);

            // verify file type

            fileName = StripPathFromFile(fileName);
            CheckFileExtension(fileName);

            ICentralizedFile file = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakeCfsPath(userID, folder.Path), fileName, contentStream);
            // The result is built from the file the provider returns, not from the name passed in.
            // The event reports Create even when an existing file was overwritten.
            UserFile result = new UserFile(userID, MakeFolderPath(file.Path), file);
            CSEvents.AfterUserFile(result, ObjectState.Create);
            return result;
        }

        public static UserFile AddUserFile(int userID, string fileName, Stream contentStream, UserFolder folder, bool ensureUniqueFileName)
        {
            CheckFileQuota(userID, contentStream);

            // verify file type

            fileName = StripPathFromFile(fileName);
            CheckFileExtension(fileName);

            // ensureUniqueFileName is passed to the provider, so the returned file may carry a
            // different name from fileName.
            ICentralizedFile file = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddFile(MakeCfsPath(userID, folder.Path), fileName, contentStream, ensureUniqueFileName);
            UserFile result = new UserFile(userID, MakeFolderPath(file.Path), file);
            CSEvents.AfterUserFile(result, ObjectState.Create);
            return result;
        }

        /// <summary>
        /// Deletes a user file by path.
        /// </summary>
        /// <param name="file"></param>
        /// <exception cref="CSException">Thrown with CSExceptionType.UserFileStorageNotAllowed if user file storage is disabled.</exception>
        public static void DeleteUserFile(UserFile file)
        {
            // The Before event runs ahead of the provider delete and the After event runs once it
            // has returned. A throw from the delete means the After event is not raised.
            if (!CSContext.Current.SiteSettings.EnableUserFileStorage)
                throw new CSException(CSExceptionType.UserFileStorageNotAllowed);

            CSEvents.BeforeUserFile(file, ObjectState.Delete);
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(file.UserID, file.Path), file.Name);
            CSEvents.AfterUserFile(file, ObjectState.Delete);
        }

        public static UserFolder AddFolder(int userID, string folderName)
        {
            return AddFolder(userID, folderName, GetUserFolder(userID));
        }

        public static UserFolder AddFolder(int userID, string folderName, UserFolder parentFolder)
        {
            if (!CSContext.Current.SiteSettings.EnableUserFileStorage)
                throw new CSException(CSExceptionType.UserFileStorageNotAllowed);

            // With the root as parent its path is empty, so the combined path is just folderName.
            // GetUserFolder then works out the name and trims separators.
            string folderPath = System.IO.Path.Combine(parentFolder.Path, folderName);
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddPath(MakeCfsPath(userID, folderPath));
            UserFolder result = GetUserFolder(userID, folderPath);
            CSEvents.AfterUserFolder(result, ObjectState.Create);
            return result;
        }

        public static void DeleteFolder(UserFolder folder)
        {
            if (!CSContext.Current.SiteSettings.EnableUserFileStorage)
                throw new CSException(CSExceptionType.UserFileStorageNotAllowed);

            CSEvents.BeforeUserFolder(folder, ObjectState.Delete);
            // The whole folder path is passed to Delete without a file name.
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(folder.UserID, folder.Path));
            CSEvents.AfterUserFolder(folder, ObjectState.Delete);
        }

        #region Private Methods

        /// <summary>
        /// Throws a CSException of type FileTypeNotValid if the file's name does not validate to the configured setting.
        /// </summary>
        static void CheckFileExtension(string fileName)
        {
            // Administrators skip the extension check. The error message lists the configured
            // extensions joined by ", ".
            if (!CSContext.Current.User.IsAdministrator
                && !ValidationRegex.IsMatch(fileName))
                throw new CSException(CSExceptionType.FileTypeNotValid, string.Format(Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", CSContext.Current.SiteSettings.UserFileStorageExtensions.Split(','))));
        }

        ///<summary>
        /// Throws a CSException of type UserFileQuotaExceeded if the file would exceed the user's file quota.
        ///</summary>
        private static void CheckFileQuota(int userID, Stream contentStream)
        {
            SiteSettings settings = CSContext.Current.SiteSettings;
            if (!settings.EnableUserFileStorage)
                throw new CSException(CSExceptionType.UserFileStorageNotAllowed);

            // The stream length is turned into whole KB by integer division, so 1500 bytes count
            // as 1 and 1023 bytes as 0. That value is compared with UserFilesMaxSize, which has no
            // guard for zero, so a zero limit rejects any file of 1024 bytes or more. The
            // total-quota check runs only when UserFilesQuota is positive, and adds the new size
            // to GetTotalStorageSize.
            if ((int)contentStream.Length / 1024 > settings.UserFilesMaxSize)
                throw new CSException(CSExceptionType.UserFileQuotaExceeded, "The size of this file exceeds the maximum limit for this user.");
            if (settings.UserFilesQuota > 0)
            {
                long totalSize = GetTotalStorageSize(userID) + Convert.ToInt64((int)contentStream.Length / 1024);
                if (totalSize > settings.UserFilesQuota)
                    throw new CSException(CSExceptionType.UserFileQuotaExceeded, "The size of this file would cause the site to exceed the file size quota.");
            }
        }

        /// <summary>
        /// Strips the path from an uploaded file and returns the name.
        /// </summary>
        /// <param name="fileName">Full path.</param>
        /// <returns></returns>
        private static string StripPathFromFile(string fileName)
        {
            // Returns null for a null or empty name. Only Path.DirectorySeparatorChar is treated
            // as a separator.
            if (fileName == null || fileName.Length == 0)
                return null;

            int lastIndex = fileName.LastIndexOf(Path.DirectorySeparatorChar);
            if (lastIndex != -1)
                fileName = fileName.Substring(lastIndex + 1);

            return fileName;
        }

        private static string MakeCfsPath(int userID, string folderPath)
        {
            // Example: user 12345 is padded to "0000012345" and split into "00", "00", "01", "23",
            // "45", which MakePath joins. A non-empty folder path is added after converting its
            // separators to the provider's separator.
            string path = userID.ToString();
            path = new string('0', 10 - path.Length) + path;
            path = CentralizedFileStorageProvider.MakePath(path.Substring(0, 2),
                path.Substring(2, 2),
                path.Substring(4, 2),
                path.Substring(6, 2),
                path.Substring(8));

            if (string.IsNullOrEmpty(folderPath))
                return path;
            return CentralizedFileStorageProvider.MakePath(path, folderPath.Replace(Path.DirectorySeparatorChar, CentralizedFileStorageProvider.DirectorySeparator));
        }

        private static string MakeFolderPath(string cfsPath)
        {
            // Removes the prefix that MakeCfsPath adds. The 15 characters are ten digits, four
            // separators between the five pieces, and the separator before the folder path. So
            // "00/00/01/23/45/docs" (with / as the provider separator) becomes "docs", and the
            // bare 14-character root becomes an empty string.
            string path = cfsPath.Replace(CentralizedFileStorageProvider.DirectorySeparator, Path.DirectorySeparatorChar);
            if (path.Length > 15)
                path = path.Substring(15);
            else
                path = string.Empty;
            return path;
        }

        #endregion

        #region Public Methods

        public static long GetTotalStorageSize(int userID)
        {
            long total = 0;
            // All files in every subfolder are summed in bytes and divided by 1024 only once at
            // the end. The result is in KB, rounded down.
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(MakeCfsPath(userID, string.Empty), PathSearchOption.AllPaths))
                total += file.ContentLength;
            return total / 1024;
        }

        public static List<UserFile> Filter(List<UserFile> userFilesToFilter, UserFileQuery query, ref int totalCount)
        {
            List<UserFile> userFilesToReturn = new List<UserFile>();
            totalCount = 0;

            if (userFilesToFilter == null)
                return userFilesToReturn;

            foreach (UserFile userFile in userFilesToFilter)
            {
                // ContentType matching ignores case. FolderPath is a case-sensitive prefix test,
                // so "doc" also matches "docs". FileName must match exactly. A UserID of zero or
                // below applies no user filter.
                if (!String.IsNullOrEmpty(query.ContentType))
                {
                    if (String.Compare(query.ContentType, userFile.ContentType, true) != 0)
                        continue;
                }

                if (query.UserID > 0)
                {
                    if (query.UserID != userFile.UserID)
                        continue;
                }

                if (!String.IsNullOrEmpty(query.FolderPath))
                {
                    if (!userFile.Path.StartsWith(query.FolderPath))
                        continue;
                }

                if (!String.IsNullOrEmpty(query.FileName))
                {
                    if (query.FileName != userFile.Name)
                        continue;
                }

                userFilesToReturn.Add(userFile);
            }

            // Do sorting
            userFilesToReturn.Sort(new UserFileSorter(query.SortBy, query.SortOrder));

            // Determine total count
            totalCount = userFilesToReturn.Count;

            // Return only the needed page
            if (query.PageSize > 0 && userFilesToReturn.Count > query.PageSize)
            {
                // The paging works as in the folder overload below. With 25 files, PageSize 10 and
                // PageIndex 2, items 20 to 24 are returned, and an index past the end falls back
                // to the first page.
                int startIndex = query.PageSize * query.PageIndex;
                if (startIndex > userFilesToReturn.Count)
                    startIndex = 0;
                int numItems = query.PageSize;
                if ((startIndex + numItems) > userFilesToReturn.Count)
                    numItems = userFilesToReturn.Count - startIndex;
                userFilesToReturn = userFilesToReturn.GetRange(startIndex, numItems);
            }

            return userFilesToReturn;
        }

        public static List<UserFolder> Filter(List<UserFolder> userFoldersToFilter, UserFolderQuery query, ref int totalCount)
        {
            List<UserFolder> userFoldersToReturn = new List<UserFolder>();
            totalCount = 0;

            if (userFoldersToFilter == null)
                return userFoldersToReturn;

            foreach (UserFolder userFolder in userFoldersToFilter)
            {

                // Folders can be filtered only by user and by path prefix. The same paging rules
                // apply, and totalCount is the matched count before paging.
                if (query.UserID > 0)
                {
                    if (query.UserID != userFolder.UserID)
                        continue;
                }

                if (!String.IsNullOrEmpty(query.FolderPath))
                {
                    if (!userFolder.Path.StartsWith(query.FolderPath))
                        continue;
                }

                userFoldersToReturn.Add(userFolder);
            }

            // Do sorting
            userFoldersToReturn.Sort(new UserFolderSorter(query.SortBy, query.SortOrder));

            // Determine total count
            totalCount = userFoldersToReturn.Count;

            // Return only the needed page
            if (query.PageSize > 0 && userFoldersToReturn.Count > query.PageSize)
            {
                int startIndex = query.PageSize * query.PageIndex;
                if (startIndex > userFoldersToReturn.Count)
                    startIndex = 0;
                int numItems = query.PageSize;
                if ((startIndex + numItems) > userFoldersToReturn.Count)
                    numItems = userFoldersToReturn.Count - startIndex;
                userFoldersToReturn = userFoldersToReturn.GetRange(startIndex, numItems);
            }

            return userFoldersToReturn;
        }

        #endregion
    }
}
