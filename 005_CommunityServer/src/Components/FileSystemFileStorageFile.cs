/*
 * Describes one file in the file-system store. The constructor captures the file's size, name and
 * full local path, together with the store key and relative folder path it belongs to. The members
 * return these values, open the file for reading, or build a download URL in the shape the
 * file-system HTTP handler parses.
 */
using System;
using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for FileSystemFile.
	/// </summary>
	public class FileSystemFileStorageFile : ICentralizedFile
	{
		private int _contentLength;
		private string _fileName;
		private string _path;
		private string _fileStoreKey;
		private string _fullLocalPath;

		public FileSystemFileStorageFile(string fileStoreKey, string path, FileInfo fileInfo)
		{
			// Captured once; later changes to the file on disk are not reflected in these values.
			_contentLength = (int)fileInfo.Length;
			_fileName = fileInfo.Name;
			_path = path;
			_fileStoreKey = fileStoreKey;
			_fullLocalPath = fileInfo.FullName;
		}

		#region ICentralizedFile members

		public int ContentLength
		{
			get { return _contentLength; }
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public string Path
		{
			get { return _path; }
		}

		public string FileStoreKey
		{
			get { return _fileStoreKey; }
		}

		public Stream OpenReadStream()
		{
			return File.OpenRead(_fullLocalPath);
		}

		public string GetDownloadUrl()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			sb.Append(Globals.ApplicationPath);
			// Prevents a double slash when the application path is the site root "/".
			if(!Globals.ApplicationPath.EndsWith("/"))
				sb.Append("/");

			// Example: app path /cs, key photos, folder a, file x.jpg give
			// /cs/cfs-filesystemfile.ashx/__key/photos/a/x.jpg, with each component encoded.
			sb.Append("cfs-filesystemfile.ashx/__key/");
			sb.Append(Globals.UrlEncodePathComponent(this.FileStoreKey));

			if(!string.IsNullOrEmpty(this.Path))
			{
				sb.Append("/");
				sb.Append(Globals.UrlEncodePathComponent(this.Path));
			}

			sb.Append("/");
			sb.Append(Globals.UrlEncodeFileComponent(this.FileName));

			CSContext context = CSContext.Current;
			// For user-token requests, the URL is returned with the current user's name token
			// added.
			if(context.IsUserTokenRequest)
				return SiteUrls.FormatUrlWithUserNameToken(sb.ToString(), context.User);
			else
				return sb.ToString();
		}

		public string FullLocalPath
		{
			get { return _fullLocalPath; }
		}

		#endregion
	}
}
