/*
 * Defines the storage contract that groups uploaded files under an upload context key, plus a
 * delegate that lets an UploadedFile open its stream only when it is first read.
 */
using System.IO;
using System.Web;

namespace Valbeto.Glow
{
	public interface IMultipleUploadFileManager
	{
		void AddFile(UploadedFile file, string fileUploadContext);

		UploadedFile[] GetFiles(string fileUploadContext);

		void RemoveFiles(string fileUploadContext);
	}

	public delegate Stream OpenStreamDelegate(UploadedFile file);
}
