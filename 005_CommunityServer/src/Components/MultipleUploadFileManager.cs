/*
 * Keeps multi-file uploads in centralized file storage under one provider key, with a folder per
 * upload context. Each AddFile call writes into a subfolder named by the current tick count.
 * GetFiles lists every file under the context and attaches OpenStream so that content is read
 * later. RemoveFiles deletes a context, and ExpireUploadContexts deletes contexts whose tick
 * subfolders are all older than a cutoff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using CommunityServer.Configuration;
using Valbeto.Glow;

namespace CommunityServer.Components
{
    /// <summary>
    /// Stores files in the centralized file storage using the value of "uploadContext" for a sub-folder. 
    /// </summary>
    public class MultipleUploadFileManager : IMultipleUploadFileManager
    {
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.MultipleUploadFileManager";

        public void AddFile(UploadedFile file, string fileUploadContext)
        {
            // Each file lands in "context/ticks", so two uploads with the same file name are
            // stored in separate subfolders.
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY)
                .AddUpdateFile(
                    CentralizedFileStorageProvider.MakePath(new string[] { fileUploadContext, DateTime.Now.Ticks.ToString() }),
                    file.FileName,
                    file.InputStream);
        }

        public UploadedFile[] GetFiles(string fileUploadContext)
        {
            List<UploadedFile> uploadedFiles = new List<UploadedFile>();
            // AllPaths searches every tick subfolder below the context.
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(fileUploadContext, PathSearchOption.AllPaths))
                uploadedFiles.Add(new UploadedFile(file.FileName, file.ContentLength, MimeTypeConfiguration.GetMimeType(file.FileName), fileUploadContext, OpenStream));

            return uploadedFiles.ToArray();
        }

        public void RemoveFiles(string fileUploadContext)
        {
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(fileUploadContext);
        }

        public Stream OpenStream(UploadedFile uploadedFile)
        {
            // Returns the first stored file whose name matches, searching the whole context, or
            // null if none matches.
            foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFiles(uploadedFile.UploadContext, PathSearchOption.AllPaths))
                if (file.FileName == uploadedFile.FileName)
                    return file.OpenReadStream();

            return null;
        }

        public static void ExpireUploadContexts(int afterHours)
        {
            // For example, afterHours 24 keeps any context that received an upload in the last 24
            // hours.
            long contextToDeleteBefore = DateTime.Now.AddHours(-afterHours).Ticks;
            foreach (string uploadContext in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetPaths())
            {
                bool canDelete = true;


                foreach (string path in CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetPaths(CentralizedFileStorageProvider.MakePath(new string[] { uploadContext, "" })))
                {
                    // The last path segment is the tick count written by AddFile.
                    long ticks = long.Parse(path.Substring(path.LastIndexOf(CentralizedFileStorageProvider.DirectorySeparator) + 1));
                    if (ticks > contextToDeleteBefore)
                    {
                        canDelete = false;
                        break;
                    }
                }

                // A context with no subfolders keeps canDelete true and is deleted.
                if (canDelete)
                    CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(uploadContext);
            }
        }
    }
}
