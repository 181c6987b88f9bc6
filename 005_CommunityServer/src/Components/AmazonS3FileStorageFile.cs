/*
 * Describes one stored file by file store key, path, file name and content length, and reaches its
 * content through the provider registered under that key. Reading and building a download URL are
 * both handed to the AmazonS3FileStorageProvider found for FileStoreKey.
 */
using System.IO;

namespace CommunityServer.Components
{
    public class AmazonS3FileStorageFile : ICentralizedFile
    {

        private int _contentLength;
        public int ContentLength
        {
            get
            {
                return _contentLength;
            }
        }

        private string _fileName;
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        private string _path;
        public string Path
        {
            get
            {
                return _path;
            }
        }

        private string _fileStoreKey;
        public string FileStoreKey
        {
            get
            {
                return _fileStoreKey;
            }
        }

        public AmazonS3FileStorageFile(string fileStoreKey, string path, string fileName, int contentLength)
        {
            this._contentLength = contentLength;
            this._fileName = fileName;
            this._path = path;
            this._fileStoreKey = fileStoreKey;
            
        }
        public Stream OpenReadStream()
        {
            // Instance returns null for an unknown key, and the cast yields null when the key maps
            // to another provider type; either way no stream is returned.
            AmazonS3FileStorageProvider provider = CentralizedFileStorageProvider.Instance(FileStoreKey) as AmazonS3FileStorageProvider;
            if (provider != null)
            {
                return provider.GetContentStream(Path, FileName);
            }
            else
                return null;
        }

        public string GetDownloadUrl()
        {
            AmazonS3FileStorageProvider provider = CentralizedFileStorageProvider.Instance(FileStoreKey) as AmazonS3FileStorageProvider;
            if (provider != null)
            {
                // On the same lookup failure an empty string, not null, is returned.
                return provider.GetDownloadUrl(Path, FileName);
            }
            else
                return string.Empty;
        }
    }
}
