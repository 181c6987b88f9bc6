/*
 * Describes a stored file or a folder for listing. A file wraps a centralized file and reads its
 * name, download URL and size from it, while a folder keeps the name, URL and storage path it was
 * built with.
 */
using System;
using System.Security.Cryptography;
using CommunityServer;
using System.Diagnostics.CodeAnalysis;
using System.Web.Configuration;

namespace CommunityServer.Components
{
	public class SiteFile
	{
		private bool _isFolder;
		private string _fileName = String.Empty;
		private string _url = String.Empty;
		private double _size;
		private ICentralizedFile _file;
		private string _cfsPath;

		public SiteFile(ICentralizedFile file)
		{
			_isFolder = false;
			_file = file;
		}

		public SiteFile(string folderName, string url, string cfsPath)
		{
			_isFolder = true;
			_fileName = folderName;
			_url = url;
			_cfsPath = cfsPath;
			// -1 marks the folder size as not yet computed.
			_size = -1;
		}

		public bool IsFolder
		{
			get { return _isFolder; }
		}

		public string FileName
		{
			get
			{
				if (_file != null)
					return _file.FileName;
				return _fileName;
			}
		}
		public string URL
		{
			get
			{
				if (_file != null)
					return CentralizedFileStorageProvider.GetGenericDownloadUrl(_file);
				return _url;
			}
		}

		public double Size
		{
			get
			{
				// Sizes are in kilobytes, so a 2048-byte file gives 2.0; a folder's total is
				// computed from its storage path on the first read and then kept.
				if (_file != null)
					return _file.ContentLength / 1024.0;
				if (_size < 0 && IsFolder)
					_size = SiteFiles.GetTotalFileSizeForCfsPath(_cfsPath) / 1024.0;
				return _size;
			}
		}
	}
}
