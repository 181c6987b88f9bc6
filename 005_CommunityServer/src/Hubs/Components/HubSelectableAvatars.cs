using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
    public static class HubSelectableAvatars
    {
        /// <summary>
        /// The key of the centralized file storage provider to use. This should be declared in the configuration.
        /// </summary>
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.HubSelectableAvatars";

        /// <summary>
        /// The filename to save the avatar as.
        /// </summary>
        public const string FILE_NAME = "avatar.png";

        /// <summary>
        /// Adds an avatar to the collection of avatars.
        /// </summary>
        /// <param name="contentStream"></param>
        public static ICentralizedFile AddAvatar(Stream contentStream)
        {
            // Resize the avatar
            HubConfiguration configuration = HubConfiguration.Instance();

            // A new GUID per upload gives each picture its own folder, so uploads never overwrite
            // one another under the shared file name.
            Guid guid = Guid.NewGuid();
            // Every picture is resized to the configured size and saved as PNG, matching
            // FILE_NAME.
            using (Stream newFile = Globals.ResizeImage(contentStream, configuration.AvatarHeight, configuration.AvatarWidth, ImageFormat.Png))
            return CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakePath(guid), FILE_NAME, newFile);
        }

        /// <summary>
        /// Gets an avatar.
        /// </summary>
        /// <param name="path">The path of the avatar to get.</param>
        /// <returns></returns>
        public static ICentralizedFile GetAvatar(string path)
        {
            return CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(path, FILE_NAME);
        }

        /// <summary>
        /// Gets a collection of avatars.
        /// </summary>
        /// <returns></returns>
        public static List<ICentralizedFile> GetAvatars()
        {
            List<ICentralizedFile> selectableAvatars = new List<ICentralizedFile>();
            // Walks every folder under the store root and keeps only files named avatar.png,
            // leaving out any other files.
            var items = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(string.Empty, PathSearchOption.AllPaths);
            foreach (var item in items)
            {
                if (item.FileName == FILE_NAME)
                    selectableAvatars.Add(item);
            }

            return selectableAvatars;
        }

        /// <summary>
        /// Deletes an avatar with a given path.
        /// </summary>
        /// <param name="path"></param>
        public static void DeleteAvatar(string path)
        {
            // Deletes the whole folder at path, not just the file.
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(path);
        }

        /// <summary>
        /// Makes a path from a guid.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string MakePath(Guid guid)
        {
            return CentralizedFileStorageProvider.MakePath(guid.ToString().Split('-'));
        }
    }

}
