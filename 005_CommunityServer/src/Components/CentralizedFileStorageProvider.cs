/*
 * Keeps a static registry of file storage providers and optional download access validators, built
 * once from the CommunityServer/CentralizedFileStorage configuration section, and defines the
 * abstract operations each provider implements. Callers look up a provider by file store key with
 * Instance, check keys, paths and file names against character and length rules, and resolve
 * download URLs of the form .../__key/{key}/{path}/{file} back to files. Stored paths use '.' as
 * separator while URLs use '/'. Access checks return true for any store without a configured
 * validator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using CommunityServer.Configuration;


namespace CommunityServer.Components
{
    #region CentralizedFileStorageProvider

    public abstract class CentralizedFileStorageProvider
    {
        /// <summary>
        /// Maps each configured file store key to its provider; a later entry with the same key
        /// replaces an earlier one.
        /// </summary>
        private static Dictionary<string, CentralizedFileStorageProvider> FileStoreProviders;
        /// <summary>
        /// Holds validators only for stores whose configuration names a usable validator type;
        /// stores absent here are open to every user.
        /// </summary>
        private static Dictionary<string, ICentralizedFileAccessValidator> AccessValidators;

        private static Regex ValidFileStoreKey;
        private static Regex ValidPath;
        private static Regex ValidFileName;

        static CentralizedFileStorageProvider()
        {
            StringBuilder REInvalidFileNameChars;
            StringBuilder REInvalidPathChars;
            Regex REValidFileKey;

            // Builds a negated character class of every character the platform disallows in file
            // names, each escaped so it is literal inside the brackets.
            REInvalidFileNameChars = new StringBuilder();
            REInvalidFileNameChars.Append("^[^");
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                REInvalidFileNameChars.Append(Regex.Escape(new string(c, 1)));
            }
            // Allows 1 to 255 such characters, so an empty file name fails.
            REInvalidFileNameChars.Append("]{1,255}$");
            ValidFileName = new Regex(REInvalidFileNameChars.ToString(), RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);


            REInvalidPathChars = new StringBuilder();
            REInvalidPathChars.Append("^[^");
            foreach (char c in System.IO.Path.GetInvalidPathChars())
            {
                REInvalidPathChars.Append(Regex.Escape(new string(c, 1)));
            }

            // Reuses the path character class: a key must be 3 to 255 characters long, so a key
            // like "ab" is rejected.
            REValidFileKey = new Regex(REInvalidPathChars.ToString() + "]{3,255}$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
            ValidFileStoreKey = REValidFileKey;

            // Paths exclude the same characters but may be empty and run to 769 characters.
            ValidPath = new Regex(REInvalidPathChars.ToString() + "]{0,769}$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);


            FileStoreProviders = new Dictionary<string, CentralizedFileStorageProvider>();
            AccessValidators = new Dictionary<string, ICentralizedFileAccessValidator>();
            // The key regex is assigned above, before this loop, because each configured key is
            // validated as it is read; with no section the registry stays empty and Instance
            // returns null for every key.
            XmlNode node = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/CentralizedFileStorage");
            if (node != null)
            {
                foreach (XmlNode innerNode in node.ChildNodes)
                {
                    if (innerNode.NodeType == XmlNodeType.Comment)
                        continue;

                    switch (innerNode.Name)
                    {
                        case "fileStore":
                            string fileStoreKey = innerNode.Attributes["name"].Value;

                            if (!IsValidFileStoreKey(fileStoreKey))
                                throw new InvalidOperationException("The file store key '" + fileStoreKey + "' is invalid.");

                            string typeName = innerNode.Attributes["type"].Value;
                            Type type = Type.GetType(typeName);
                            if (type == null)
                                throw new Exception(typeName);

                            // Each provider type needs a public constructor taking the key and its
                            // XML node, matching the base constructor below; if the type is not a
                            // provider, the as-cast stores null under the key.
                            FileStoreProviders[fileStoreKey] = Activator.CreateInstance(type, new object[] { fileStoreKey, innerNode }) as CentralizedFileStorageProvider;

                            // A missing, unresolvable or non-implementing validator type is
                            // skipped without error.
                            if (innerNode.Attributes["downloadValidatorType"] != null)
                            {
                                Type accessValidatorType = Type.GetType(innerNode.Attributes["downloadValidatorType"].Value);
                                if (accessValidatorType != null)
                                {
                                    ICentralizedFileAccessValidator tmpAccessValidator = Activator.CreateInstance(accessValidatorType) as ICentralizedFileAccessValidator;

                                    if (tmpAccessValidator != null)
                                        AccessValidators[fileStoreKey] = tmpAccessValidator;
                                }
                            }
                            break;

                    }
                }
            }
        }


        public static CentralizedFileStorageProvider Instance(string fileStoreKey)
        {
            // Returns null for any key not registered, so callers must check the result.
            if (FileStoreProviders == null || FileStoreProviders.ContainsKey(fileStoreKey) == false)
                return null;

            return FileStoreProviders[fileStoreKey];
        }


        public static char DirectorySeparator
        {
            get
            {
                return '.';
            }
        }

        /// <summary>
        /// Joins components with the '.' separator: MakePath("blogs", "2", "images") gives
        /// "blogs.2.images".
        /// </summary>
        public static string MakePath(params string[] pathComponents)
        {
            return string.Join(new string(DirectorySeparator, 1), pathComponents);
        }


        public static bool IsValidFileStoreKey(string fileStoreKey)
        {
            if (ValidFileStoreKey != null)
            {
                return ValidFileStoreKey.IsMatch(fileStoreKey);
            }
            return true;
        }

        public static bool IsValidPath(string path)
        {
            if (ValidPath != null)
            {
                return ValidPath.IsMatch(path);
            }
            return true;
        }

        public static bool IsValidFileName(string fileName)
        {
            if (ValidFileName != null)
            {
                return ValidFileName.IsMatch(fileName);
            }
            return true;
        }

        //checks if it is valid combination of file store key, path, and file name. path can be empty string
        public static bool IsValid(string fileStoreKey, string path, string fileName)
        {
            // All three checks must pass before the combined length is measured; for key "abc",
            // path "" and file "x" the joined string "abc..x" is 6 UTF-8 bytes, well under the
            // 1024-byte limit.
            if (!IsValidFileStoreKey(fileStoreKey) || !IsValidPath(path) || !IsValidFileName(fileName))
                return false;

            //the combined key must not exceed 1024 bytes
            return (System.Text.Encoding.UTF8.GetBytes(fileStoreKey + "." + path + "." + fileName).Length <= 1024);
        }

        public static bool IsCentralizedFileUrl(string url)
        {
            //Probably a virtual Url. So need to resolve it
            if (url.StartsWith("~"))
                url = Globals.ApplicationPath + url.Substring(1);

            try
            {
                // Both this URL and the cfs_file download URL are made absolute and lower-cased,
                // so host and path prefix compare without regard to case.
                Uri fileUrl = new Uri(Globals.FullPath(url).ToLower());
                Uri cfsDownloadUrl = new Uri(Globals.FullPath(SiteUrls.Instance().UrlData.FormatUrl("cfs_file", "")).ToLower());

                return fileUrl.Host == cfsDownloadUrl.Host && fileUrl.PathAndQuery.StartsWith(cfsDownloadUrl.PathAndQuery);
            }
            catch
            {
                // Any exception while resolving or parsing either URL makes it count as not
                // centralized.
                return false;
            }
        }

        public static ICentralizedFile GetCentralizedFileByUrl(string url)
        {
            // The query string is dropped first so it cannot end up in the file name.
            if (url.Contains("?"))
                url = url.Substring(0, url.IndexOf("?"));

            //make sure this is one of our urls
            if (!IsCentralizedFileUrl(url))
                return null;

            int startPos;
            //parsing out the fileStoreKey, path, and fileName
            string tmp = url;
            string fileStoreKey;
            string path;
            string fileName;

            //lop off base app url
            startPos = tmp.IndexOf("__key/");
            // Everything after "__key/" (6 characters) holds key, path and file separated by '/';
            // a URL without that marker yields null.
            if (startPos < 0)
                return null;

            tmp = tmp.Substring(startPos + 6);

            //get fileStoreKey
            startPos = tmp.IndexOf('/');
            if (startPos < 0)
                return null;
            // The key runs up to the first '/' and the file name follows the last one; a remainder
            // with no '/' yields null.
            fileStoreKey = tmp.Substring(0, startPos);

            //get file name
            startPos = tmp.LastIndexOf('/');
            if (startPos < 0)
                return null;
            fileName = tmp.Substring(startPos + 1);

            //get path, which is what is left over
            if (tmp.Length - (fileStoreKey.Length + fileName.Length + 2) <= 0)
                tmp = string.Empty;
            else
                tmp = tmp.Substring(fileStoreKey.Length + 1, tmp.Length - (fileStoreKey.Length + fileName.Length + 2));

            // Before decoding, tmp became the path between them: for "k1/p1/f.txt" the key is
            // "k1", the file "f.txt", and 11 - (2 + 5 + 2) = 2 characters from index 3 give "p1";
            // for "k1/f.txt" the result is negative, so the path is empty.
            fileStoreKey = Globals.UrlDecodePathComponent(fileStoreKey);
            fileName = Globals.UrlDecodeFileComponent(fileName);
            tmp = Globals.UrlDecodePathComponent(tmp);

            // An empty key or file name after decoding means no file; otherwise the registered
            // provider's GetFile resolves it, and an unknown key yields null.
            if (string.IsNullOrEmpty(fileStoreKey) || string.IsNullOrEmpty(fileName))
                return null;

            CentralizedFileStorageProvider provider = CentralizedFileStorageProvider.Instance(fileStoreKey);
            return (provider != null) ? provider.GetFile(tmp, fileName) : null;
        }


        public static string GetGenericDownloadUrl(ICentralizedFile file)
        {
            string url = SiteUrls.Instance().DownloadCentralizedFile(file);

            //for user token requests, add the user name token to the url
            CSContext csContext = CSContext.Current;
            if (csContext.IsUserTokenRequest)
                url = SiteUrls.FormatUrlWithUserNameToken(url, csContext.User);

            return url;
        }


        public static bool CurrentUserHasAccess(string fileStoreKey, string path, string fileName)
        {
            // Without a validator for the key access is granted; otherwise the decision rests
            // entirely with that validator.
            if (AccessValidators == null || AccessValidators.ContainsKey(fileStoreKey) == false)
                return true;

            return AccessValidators[fileStoreKey].CurrentUserHasAccess(fileStoreKey, path, fileName);
        }

        public static bool HasAccessValidator(string fileStoreKey)
        {
            return AccessValidators != null && AccessValidators.ContainsKey(fileStoreKey);
        }


        private string _fileStoreKey;
        /// <summary>
        /// The static constructor creates derived providers through this signature; the base keeps
        /// only the key.
        /// </summary>
        public CentralizedFileStorageProvider(string fileStoreKey, XmlNode node)
        {
            _fileStoreKey = fileStoreKey;
        }

        public string FileStoreKey { get { return _fileStoreKey; } }


        public virtual ICentralizedFile AddFile(string path, string fileName, Stream contentStream, bool ensureUniqueFileName)
        {
            // With ensureUniqueFileName the name is first replaced by one GetFile does not find;
            // either way storage goes through AddUpdateFile.
            if (!ensureUniqueFileName)
                return AddUpdateFile(path, fileName, contentStream);
            else
                return AddUpdateFile(path, GetUniqueFileName(path, fileName), contentStream);

        }
        /// <summary>
        /// Prefixes random digits and a '.' to the name until GetFile finds nothing under it:
        /// "photo.jpg" might become "3817.photo.jpg" on the first try, and each collision lengthens
        /// the prefix by one digit.
        /// </summary>
        protected virtual string GetUniqueFileName(string path, string fileName)
        {
            string uniqueFileName;
            ICentralizedFile tmpFile = null;

            //initial pad is 4
            int pad = 4;
            Random rnd = new Random(DateTime.Now.Millisecond);
            StringBuilder sb;
            int i;
            do
            {
                sb = new StringBuilder();
                //pad numbers on the front of the file name
                for (i = 0; i < pad; i++)
                {
                    sb.Append(rnd.Next(0, 9).ToString());
                }
                //add the separating period
                sb.Append(".");
                //add the original file name
                sb.Append(fileName);
                uniqueFileName = sb.ToString();

                tmpFile = GetFile(path, uniqueFileName);
                //increase the pad number each time we go through the file name generation
                pad++;
            }
            while (tmpFile != null);

            return uniqueFileName;
        }


        /// <summary>
        /// GetUniqueFileName stops only when this returns null, so implementations must return null
        /// for a missing file.
        /// </summary>
        public abstract ICentralizedFile GetFile(string path, string fileName);

        public abstract List<ICentralizedFile> GetFiles(PathSearchOption searchOption);
        public abstract List<ICentralizedFile> GetFiles(string path, PathSearchOption searchOption);

        public abstract List<string> GetPaths();
        public abstract List<string> GetPaths(string path);
        public abstract void AddPath(string path);

        public abstract ICentralizedFile AddUpdateFile(string path, string fileName, Stream contentStream);


        public abstract void Delete(string path, string fileName);
        public abstract void Delete();
        public abstract void Delete(string path);
    }

    #endregion
}
