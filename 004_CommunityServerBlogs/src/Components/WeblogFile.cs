using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// An entry of a blog's file store listing (WeblogFiles): a stored file, or a folder with its
	/// name, its admin listing url and its store path.
	/// </summary>
	public class WeblogFile
	{
		private readonly ICentralizedFile file;
		private readonly string fileName;
		private readonly string url;
		private readonly string path;
		private readonly bool isFolder;

		public WeblogFile(ICentralizedFile file)
		{
			this.file = file;
			this.fileName = file.FileName;
			this.url = file.GetDownloadUrl();
			this.path = file.Path;
			this.isFolder = false;
		}

		public WeblogFile(string folderName, string url, string path)
		{
			this.fileName = folderName;
			this.url = url;
			this.path = path;
			this.isFolder = true;
		}

		/// <summary>The stored file; null for folders.</summary>
		public ICentralizedFile File { get { return file; } }
		public string FileName { get { return fileName; } }
		public string URL { get { return url; } }
		public string Path { get { return path; } }
		public bool IsFolder { get { return isFolder; } }
		/// <summary>Size in KB (0 for folders).</summary>
		public double Size { get { return file == null ? 0 : file.ContentLength / 1024.0; } }
	}
}
