/*
 * Static helpers for a blog's files in the centralized file store, keyed under the blog's
 * application key. Writes and deletes first check that blog file storage is enabled. Uploads also
 * check the size limit, the quota and the allowed extensions, then store the file and log the
 * event. Listing and lookup hide names from the configured hidden-files list. Private helpers
 * convert between local folder paths that use Path.DirectorySeparatorChar and store paths that use
 * the provider's own separator.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using CommunityServer.Components;
using Valbeto.Components;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Handles all admin operation for blog files.
    /// </summary>
    public class WeblogFiles
    {
        /// <summary>
        /// Store key for every provider call in this class. GetFileContentFromUrl also compares it
        /// against a file's FileStoreKey.
        /// </summary>
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Blogs.Components.WeblogFiles";
        private static readonly string basePattern = "^.+\\.(?:{0})$";
        private static Regex _validationRegex = null;

        #region Public Methods

        /// <summary>
        /// Wraps the byte array in a MemoryStream and passes its length on as contentLength.
        /// </summary>
        public static string AddFile(string appKey, byte[] content, string folder, string fileName)
        {
            return AddFile(appKey, new MemoryStream(content), content.Length, folder, fileName);
        }

        public static string AddFile(string appKey, Stream contentStream, int contentLength, string folder, string fileName)
        {
            WeblogConfiguration config = WeblogConfiguration.Instance();

            if (!config.EnableBlogFileStorage)
            {
                throw new CSException(CSExceptionType.BlogFileStorageNotEnabled);
            }

            // Integer division converts bytes to kilobytes, which BlogFilesMaxSize is compared in.
            // For example, 1500 bytes counts as 1 KB and 1023 bytes counts as 0 KB.
            if ((contentLength / 1024) > config.BlogFilesMaxSize)
            {
                throw new CSException(CSExceptionType.BlogFileSizeExceedsMaximum, "The size of this blog file exceeds the maximum limit for this site.");
            }

            // A quota of zero or less turns the quota check off.
            if (config.BlogFilesQuota > 0)
            {
                // GetTotalFileSize already returns kilobytes, so both sides of the sum are in KB.
                long newFileSize = GetTotalFileSize(appKey) + Convert.ToInt64(contentLength / 1024);

                if (newFileSize > config.BlogFilesQuota)
                {
                    throw new CSException(CSExceptionType.BlogFileSizeExceedsMaximum, "The size of this blog file would cause the blog to exceed the file size quota.");
                }
            }

            // Keeps only the part after the last server path separator. On Windows, "docs\a.png"
            // becomes "a.png".
            int index = fileName.LastIndexOf(Path.DirectorySeparatorChar);

            if (index != -1)
            {
                fileName = fileName.Substring(index + 1);
            }

            // Runs on the stripped name, so the extension rule applies to the name that is
            // actually stored.
            CheckFileExtension(fileName);

            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakePath(appKey, folder), fileName, contentStream);

            EventLogs.Info(string.Format("The file {0} was uploaded to the blog {1}", fileName, appKey), "Blog File Storage", 320);

            return fileName;
        }

        public static void CreateFolder(string appKey, string parentFolder, string folder)
        {
            if (!WeblogConfiguration.Instance().EnableBlogFileStorage)
            {
                throw new CSException(CSExceptionType.BlogFileStorageNotEnabled);
            }

            // The new folder's path is parentFolder combined with folder, placed under the blog's
            // application key.
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddPath(MakePath(appKey, Path.Combine(parentFolder, folder)));
        }

        /// <summary>
        /// Returns null both when the store has no such file and when the name is on the hidden
        /// list.
        /// </summary>
        public static WeblogFile GetFile(string appKey, string folder, string fileName)
        {
            ICentralizedFile file = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(MakePath(appKey, folder), fileName);

            if (file != null && !IsFileHidden(file.FileName))
            {
                return new WeblogFile(file);
            }

            return null;
        }

        /// <summary>
        /// Lists subfolders first, then the top-level files that are not hidden.
        /// </summary>
        public static List<WeblogFile> GetFiles(string appKey, string folder)
        {
            List<WeblogFile> files = new List<WeblogFile>();

            BlogUrls urls = BlogUrls.Instance();

            foreach (string path in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetPaths(MakePath(appKey, folder)))
            {
                // Each folder entry gets its last path segment as a name and an admin URL built
                // from the folder path relative to the blog.
                files.Add(new WeblogFile(MakeFolderName(path), urls.AdminFiles(appKey, MakeFolder(appKey, path)), path));
            }

            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(MakePath(appKey, folder), PathSearchOption.TopOnly))
            {
                if (!IsFileHidden(file.FileName))
                {
                    files.Add(new WeblogFile(file));
                }
            }

            return files;
        }

        public static void DeleteFile(string appKey, string fileName)
        {
            if (!WeblogConfiguration.Instance().EnableBlogFileStorage)
            {
                throw new CSException(CSExceptionType.BlogFileStorageNotEnabled);
            }

            string path = string.Empty;
            string file = fileName;

            // Splits at the last separator. "img\a.png" deletes "a.png" in folder "img"; a name
            // with no separator is deleted from the blog root.
            if (fileName.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                path = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar));
                file = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }

            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(appKey, path), file);

            EventLogs.Info(string.Format("The file {0} was deleted in the blog {1}", fileName, appKey), "Blog File Storage", 321);
        }

        public static void DeleteFolder(string appKey, string folderName)
        {
            if (!WeblogConfiguration.Instance().EnableBlogFileStorage)
            {
                throw new CSException(CSExceptionType.BlogFileStorageNotEnabled);
            }

            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(appKey, folderName));

            EventLogs.Info(string.Format("The folder {0} was deleted in the site {1}", folderName, appKey), "Blog File Storage", 321);
        }

        /// <summary>
        /// Sums the byte lengths of all files in every subfolder, then divides by 1024 with integer
        /// division. For example, 3000 bytes in total returns 2.
        /// </summary>
        public static long GetTotalFileSize(string appKey)
        {
            long totalFileSize = 0;

            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(MakePath(appKey, string.Empty), PathSearchOption.TopAndAllSubPaths))
            {
                totalFileSize += file.ContentLength;
            }

            return totalFileSize / 1024;
        }

        /// <summary>
        /// Unlike GetTotalFileSize, this takes a raw store path and returns bytes rather than
        /// kilobytes.
        /// </summary>
        internal static long GetTotalFileSizeForCfsPath(string cfsPath)
        {
            long totalFileSize = 0;
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(cfsPath, PathSearchOption.TopAndAllSubPaths))
            {
                totalFileSize += file.ContentLength;
            }
            return totalFileSize;
        }

        /// <summary>
        /// "a\b" returns "a". "a", a null folder or a blank folder returns the empty string, which
        /// is the root.
        /// </summary>
        public static string GetParentFolder(string appKey, string folder)
        {
            string parent = string.Empty;

            //
            // Ensure we do not go lower than the root
            //
            if (folder != null && folder.Trim().Length > 0)
            {
                int lastIndex = folder.LastIndexOf(Path.DirectorySeparatorChar);

                if (lastIndex != -1)
                {
                    parent = folder.Substring(0, lastIndex);
                }
            }

            return parent;
        }

        /// <summary>
        /// Returns the empty string, meaning the root, when the decoded folder is blank. It does
        /// the same when the folder starts with "/", "\", ".", "$", "~" or "|", or contains an
        /// invalid path character. For example, "..\x" becomes empty.
        /// </summary>
        public static string GetFolderFromUrl(string folderQS)
        {
            string folder = Globals.UrlDecode(folderQS.Trim());
            if (folder.Length == 0)
            {
                return folder;
            }
            string[] array = new string[] { "/", @"\", ".", "$", "~", "|" };
            foreach (string str2 in array)
            {
                if (folder.StartsWith(str2, StringComparison.InvariantCultureIgnoreCase))
                {
                    return string.Empty;
                }
            }
            foreach (char c in Path.GetInvalidPathChars())
            {
                if (folder.IndexOf(c) != -1)
                {
                    return string.Empty;
                }
            }
            return folder;
        }

        public static string GetImageThumbnail(string appKey, string folder, string fileName, int maxThumbnailSize)
        {
            WeblogFile file = GetFile(appKey, folder, fileName);

            if (file != null)
            {
                string imageSize;
                CSContext context = CSContext.Current;
                // Internet Explorer before version 7 gets fixed height and width attributes. All
                // other browsers get max-height and max-width styles, which keep the aspect ratio.
                if ((context.Context != null)
                    && (context.Context.Request.Browser.IsBrowser("IE"))
                    && (context.Context.Request.Browser.MajorVersion < 7))
                    imageSize = "height=\"" + maxThumbnailSize.ToString() + "\" width=\"" + maxThumbnailSize.ToString() + "\"";
                else
                    imageSize = " style=\"max-height:" + maxThumbnailSize.ToString() + "px; max-width:" + maxThumbnailSize.ToString() + "px\"";

                //Note: it may save th eclient a few trips if we came up with a way to have this be non-app qualified,
                //but that will involve changing URL syntax
                return string.Format("<img src=\"{0}\" {1} alt=\"{2}\" border=\"0\" align=\"absmiddle\" />",
                        file.URL,
                        imageSize,                        
                        fileName);
            }

            // Reached when GetFile found nothing or the file is hidden.
            return string.Empty;
        }

        public static byte[] GetFileContentFromUrl(string url)
        {
            ICentralizedFile centralizedFile = CentralizedFileStorageProvider.GetCentralizedFileByUrl(url);
            // Files that are not found, or that belong to another store, give null.
            if (centralizedFile == null || centralizedFile.FileStoreKey != CENTRALIZED_FILE_STORAGE_PROVIDER_KEY)
                return null;

            byte[] content;
            using (Stream fileStream = centralizedFile.OpenReadStream())
            {
                // The buffer is sized from the stream's Length and filled by a single Read call.
                content = new byte[fileStream.Length];
                fileStream.Read(content, 0, content.Length);
                fileStream.Close();
            }

            return content;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Built on first use and then cached in a static field, so later changes to the extension
        /// list are not picked up by this process. "jpg,png" gives ^.+\.(?:jpg|png)$, and an empty
        /// list gives .+, which accepts any name.
        /// </summary>
        private static Regex ValidationRegex
        {
            get
            {
                if (_validationRegex == null)
                {
                    string validFileNameExtensions = WeblogConfiguration.Instance().BlogFileStorageExtensions;
                    string pattern = validFileNameExtensions.Length > 0 ? string.Format(basePattern, validFileNameExtensions.Replace(',', '|')) : ".+";
                    _validationRegex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                }
                return _validationRegex;
            }
        }

        /// <summary>
        /// Checks the file extension.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <exception cref="CSException"></exception>
        private static void CheckFileExtension(string fileName)
        {
            //
            // Only admins can upload executables
            //
            if (!CSContext.Current.User.IsBlogAdministrator && !ValidationRegex.IsMatch(fileName))
            {
                // Blog administrators skip this check. For everyone else, the error message lists
                // the configured extensions, separated by ", ".
                throw new CSException(CSExceptionType.BlogFileExtensionForbidden, string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), String.Join(", ", WeblogConfiguration.Instance().BlogFileStorageExtensions.Split(new char[] { ',' }))));
            }
        }

        /// <summary>
        /// Determines whether the file is a hidden file.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if [is file hidden] [the specified file name]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsFileHidden(string fileName)
        {
            // Matches whole names against the comma-separated list, ignoring case. "thumbs.db"
            // hides "Thumbs.db" but not "a/thumbs.db.bak".
            string[] hiddenFiles = WeblogConfiguration.Instance().BlogFileStorageHiddenFiles.Split(new char[] { ',' });

            if (hiddenFiles != null && hiddenFiles.Length > 0)
            {
                foreach (string hiddenFile in hiddenFiles)
                {
                    if (string.Compare(hiddenFile, fileName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes the path.
        /// </summary>
        /// <param name="appKey">The app key.</param>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        private static string MakePath(string appKey, string folder)
        {
            // For example, appKey "myblog" and folder "img" become "myblog\img" on Windows, with
            // the separator then swapped for the store's. An empty folder yields just the appKey.
            return Path.Combine(appKey, folder).Replace(Path.DirectorySeparatorChar, CentralizedFileStorageProvider.DirectorySeparator);
        }

        private static string MakeFolder(string appKey, string path)
        {
            // Strips the "appKey" prefix plus the store separator so the result is relative to the
            // blog. Paths without that prefix are converted unchanged.
            if (path.StartsWith(appKey + CentralizedFileStorageProvider.DirectorySeparator))
            {
                path = path.Substring(appKey.Length + 1);
            }

            return path.Replace(CentralizedFileStorageProvider.DirectorySeparator, Path.DirectorySeparatorChar);
        }

        private static string MakeFolderName(string path)
        {
            // Returns the last store-path segment: "myblog/img/2020" gives "2020", assuming "/" is
            // the store separator.
            int index = path.LastIndexOf(CentralizedFileStorageProvider.DirectorySeparator);

            if (index >= 0)
            {
                return path.Substring(index + 1);
            }

            return path;
        }

        #endregion
    }
}
