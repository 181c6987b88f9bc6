/*
 * Keeps a file store as a folder tree: the constructor fixes the store's root folder once,
 * GetLocalPath turns a store path into a folder beneath it and GetStorePath turns a folder back
 * into a store path, so listed files carry the same path form callers pass in. Reads give null or
 * an empty list when a file or folder is missing, writes create their folders first, and deletes
 * do nothing when the target is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// A file store kept in a folder of the file system: {basePath}/{file store key}/, where the
	/// store's paths ("a.b", see DirectorySeparator) are sub folders (a/b). The fileStore entry's
	/// attribute basePath names the folder ("~/..." is below the site root; default
	/// "~/filestorage/").
	/// </summary>
	public class FileSystemFileStorageProvider : CentralizedFileStorageProvider
	{
		/// <summary>
		/// The store's own folder; every local path is built beneath it and GetStorePath measures
		/// relative paths by its length.
		/// </summary>
		private readonly string rootPath;

		public FileSystemFileStorageProvider(string fileStoreKey, XmlNode node)
			: base(fileStoreKey, node)
		{
			string basePath = "~/filestorage/";
			if (node != null && node.Attributes["basePath"] != null)
				basePath = node.Attributes["basePath"].Value;

			// E.g. "~/filestorage/" loses "~/" and becomes "filestorage\" under the application
			// folder, or the domain's base folder when there is no hosted application path; other
			// values are used as they stand.
			if (basePath.StartsWith("~/"))
			{
				string relative = basePath.Substring(2).Replace('/', Path.DirectorySeparatorChar);
				basePath = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, relative);
			}
			rootPath = Path.Combine(basePath, fileStoreKey);
		}

		private string GetLocalPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return rootPath;
			// E.g. store path "a.b" becomes rootPath\a\b; a null or empty path is the root itself.
			return Path.Combine(rootPath, path.Replace(DirectorySeparator, Path.DirectorySeparatorChar));
		}

		private string GetStorePath(string localFolder)
		{
			// E.g. root C:\fs\avatars and folder C:\fs\avatars\a\b give "\a\b", trimmed to "a\b",
			// then "a.b"; the root folder itself gives "".
			string relative = localFolder.Length > rootPath.Length ? localFolder.Substring(rootPath.Length).Trim(Path.DirectorySeparatorChar) : string.Empty;
			return relative.Replace(Path.DirectorySeparatorChar, DirectorySeparator);
		}

		public override ICentralizedFile GetFile(string path, string fileName)
		{
			// An invalid path or name gives null here, whereas AddUpdateFile throws for it.
			if (!IsValid(FileStoreKey, path ?? string.Empty, fileName))
				return null;

			FileInfo info = new FileInfo(Path.Combine(GetLocalPath(path), fileName));
			return info.Exists ? new FileSystemFileStorageFile(FileStoreKey, path ?? string.Empty, info) : null;
		}

		public override List<ICentralizedFile> GetFiles(PathSearchOption searchOption)
		{
			return GetFiles(string.Empty, searchOption);
		}

		public override List<ICentralizedFile> GetFiles(string path, PathSearchOption searchOption)
		{
			List<ICentralizedFile> files = new List<ICentralizedFile>();
			DirectoryInfo folder = new DirectoryInfo(GetLocalPath(path));
			if (!folder.Exists)
				return files;

			// With AllPaths every nested file gets the store path of its own folder, not of the
			// folder searched.
			SearchOption option = searchOption == PathSearchOption.AllPaths ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			foreach (FileInfo info in folder.GetFiles("*", option))
				files.Add(new FileSystemFileStorageFile(FileStoreKey, GetStorePath(info.DirectoryName), info));
			return files;
		}

		public override List<string> GetPaths()
		{
			return GetPaths(string.Empty);
		}

		/// <summary>
		/// The direct sub paths of the path.
		/// </summary>
		public override List<string> GetPaths(string path)
		{
			List<string> paths = new List<string>();
			DirectoryInfo folder = new DirectoryInfo(GetLocalPath(path));
			if (!folder.Exists)
				return paths;

			// Only direct sub folders are listed; deeper ones need another call.
			foreach (DirectoryInfo sub in folder.GetDirectories())
				paths.Add(GetStorePath(sub.FullName));
			return paths;
		}

		public override void AddPath(string path)
		{
			// Creates any missing parent folders and does nothing when the folder exists.
			Directory.CreateDirectory(GetLocalPath(path));
		}

		public override ICentralizedFile AddUpdateFile(string path, string fileName, Stream contentStream)
		{
			if (!IsValid(FileStoreKey, path ?? string.Empty, fileName))
				throw new CSException(CSExceptionType.FileSystemStorageFailure, "Invalid file store path or file name: " + path + "/" + fileName);

			string folder = GetLocalPath(path);
			Directory.CreateDirectory(folder);
			string fullName = Path.Combine(folder, fileName);
			// FileMode.Create truncates an existing file, so writing the same name replaces its
			// content; the stream is copied from its current position.
			using (FileStream output = new FileStream(fullName, FileMode.Create, FileAccess.Write))
			{
				contentStream.CopyTo(output);
			}
			return new FileSystemFileStorageFile(FileStoreKey, path ?? string.Empty, new FileInfo(fullName));
		}

		public override void Delete(string path, string fileName)
		{
			string fullName = Path.Combine(GetLocalPath(path), fileName);
			if (File.Exists(fullName))
				File.Delete(fullName);
		}

		/// <summary>
		/// Removes the whole store.
		/// </summary>
		public override void Delete()
		{
			if (Directory.Exists(rootPath))
				Directory.Delete(rootPath, true);
		}

		public override void Delete(string path)
		{
			string folder = GetLocalPath(path);
			// A null or empty path resolves to the root, so this then removes the whole store, as
			// Delete() does.
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
	}
}
