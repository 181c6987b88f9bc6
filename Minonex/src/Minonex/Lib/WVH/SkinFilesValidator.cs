using System.IO;
using System.IO.Compression;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// Checks the zip of images that comes with a skin before it is handed to the engine.
	/// </summary>
	public class SkinFilesValidator
	{
		private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif" };

		/// <summary>
		/// True when every file in the zip is a jpg, jpeg or gif image (folders are allowed).
		/// A file that is missing or not a zip throws.
		/// </summary>
		public bool ZipContainsOnlyImages(string zipFilePath)
		{
			using (ZipArchive zip = new ZipArchive(File.OpenRead(zipFilePath), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					if (entry.Name.Length == 0)
						continue;	// a folder
					string ext = Path.GetExtension(entry.Name).ToLower();
					if (System.Array.IndexOf(ImageExtensions, ext) < 0)
						return false;
				}
			}
			return true;
		}
	}
}
