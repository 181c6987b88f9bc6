using System.IO;

namespace MinonexBackendLib
{
	/// <summary>Folder and file work on the server for the back ends (e.g. a site's uploaded custom error pages).</summary>
	public class FileManager
	{
		public bool ExistsDir(string path)
		{
			return Directory.Exists(path);
		}

		public void CreateDir(string path)
		{
			Directory.CreateDirectory(path);
		}

		/// <summary>Writes the bytes as the file's whole content.</summary>
		public void CreateFile(string path, byte[] data)
		{
			File.WriteAllBytes(path, data);
		}
	}
}
