/*
 * A file in the centralized store, addressed by store key, folder path and name, and readable as a
 * stream or through a download URL.
 */
using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for ICentralizedFile.
	/// </summary>
	public interface ICentralizedFile
	{
		int ContentLength { get; }
		string FileName { get; }
		string Path { get;}
		string FileStoreKey { get; }

		Stream OpenReadStream();
		string GetDownloadUrl();
	}
}
