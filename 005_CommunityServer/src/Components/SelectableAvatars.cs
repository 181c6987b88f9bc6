/*
 * Stores avatar images through the centralized file storage provider registered under this class's
 * key. AddAvatar resizes an upload to the site's avatar height and width as PNG and stores it as
 * avatar.png in a folder path made from a new GUID. GetAvatars lists files under all paths and
 * keeps only those named avatar.png.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Valbeto.DynamicConfiguration;
using System.Drawing.Imaging;

namespace CommunityServer.Components
{
    public static class SelectableAvatars
    {
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.SelectableAvatars";
        public const string FILE_NAME = "avatar.png";

        public static ICentralizedFile AddAvatar(Stream contentStream)
        {
            CSContext csContext = CSContext.Current;

            Guid id = Guid.NewGuid();

            // The resized stream is disposed when AddUpdateFile returns, so it must be read inside
            // that call.
            using (Stream tempStream = Globals.ResizeImage(contentStream, csContext.SiteSettings.AvatarHeight, csContext.SiteSettings.AvatarWidth, ImageFormat.Png))
            {
                return CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(SelectableAvatars.MakePath(id), FILE_NAME, tempStream);
            }
        }

        public static ICentralizedFile GetAvatar(string path)
        {
            return CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(path, FILE_NAME);
        }

        public static List<ICentralizedFile> GetAvatars()
        {
            List<ICentralizedFile> avatars = new List<ICentralizedFile>();

            foreach( ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(String.Empty, PathSearchOption.AllPaths))
            {
                if(file.FileName == FILE_NAME)
                    avatars.Add(file);
            }

            return avatars;
        }

        public static void DeleteAvatar(string path)
        {
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(path);
        }

        /// <summary>
        /// Guid.ToString gives five hyphen-separated hex groups (8-4-4-4-12), which become five
        /// path segments.
        /// </summary>
        public static string MakePath(Guid guid)
        {
            return CentralizedFileStorageProvider.MakePath(guid.ToString().Split('-'));
        }
    }
}
