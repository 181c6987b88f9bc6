/*
 * Wraps a stored file together with its owner's user id and folder path, reading name and length
 * from the file, deriving the MIME type from the name and building the download URL through the
 * storage provider.
 */
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public class UserFile
	{
		private string _path;
		private int _userID;
		private ICentralizedFile _file;

		/// <summary>
		/// file is not checked here, yet Name, ContentLength, ContentType, Url and
		/// OpenContentStream all read through it.
		/// </summary>
		public UserFile(int userID, string path, ICentralizedFile file)
		{
			_userID = userID;
			_path = path;
			_file = file;
		}

		public int UserID
		{
			get { return _userID; }
		}


		public string Name
		{
			get { return _file.FileName; }
		}

		public string Path
		{
			get { return _path; }
		}

		public int ContentLength
		{
			get { return _file.ContentLength; }
		}

		public string ContentType
		{
			get { return MimeTypeConfiguration.GetMimeType(Name); }
		}

		public string Url
		{
			get { return CentralizedFileStorageProvider.GetGenericDownloadUrl(_file); }
		}

		public ICentralizedFile File
		{
			get { return _file; }
		}

		public Stream OpenContentStream()
		{
			return _file.OpenReadStream();
		}
	}
}
