/*
 * Describes one uploaded file, taken either from a posted file or from stored details plus a
 * callback that opens its content later. Both constructors trim the file name to the part after
 * the last directory separator.
 */
using System.IO;
using System.Web;

namespace Valbeto.Glow
{
	public class UploadedFile
	{
		internal int byteCount;
		internal string mimeType;
		internal string name;
		internal Stream inputStream;
		internal OpenStreamDelegate openStreamCallback;
		internal string uploadKey;

		public UploadedFile(HttpPostedFile file, string uploadContext)
		{
			byteCount = file.ContentLength;
			mimeType = file.ContentType;
			name = file.FileName;
			// Path.DirectorySeparatorChar depends on the server platform; on Windows
			// "C:\docs\a.txt" becomes "a.txt".
			var lastSlashIndex = name.LastIndexOf(Path.DirectorySeparatorChar);

			if(lastSlashIndex != -1)
				name = name.Substring(lastSlashIndex + 1);

			// The posted file's stream is kept directly, so no callback is needed for this path.
			inputStream = file.InputStream;
			uploadKey = uploadContext;
		}

		public UploadedFile(string fileName, int contentLength, string contentType, string uploadContext, OpenStreamDelegate openStreamDelegate)
		{
			byteCount = contentLength;
			mimeType = contentType;
			name = fileName;
			var lastSlashIndex = name.LastIndexOf(Path.DirectorySeparatorChar);

			if(lastSlashIndex != -1)
				name = name.Substring(lastSlashIndex + 1);

			// The stream is left unopened here; InputStream calls this delegate on first access.
			openStreamCallback = openStreamDelegate;
			uploadKey = uploadContext;
		}

		public int ContentLength { get { return byteCount; } }
		public string ContentType { get { return mimeType; } }
		public string FileName { get { return name; } }
		public string UploadContext { get { return uploadKey; } }
		/// <summary>
		/// The callback runs at most once when it returns a non-null stream, and that stream is
		/// cached for later reads.
		/// </summary>
		public Stream InputStream { get { if(inputStream == null && openStreamCallback != null) inputStream = openStreamCallback(this); return inputStream; } }

		/// <summary>
		/// Closes whichever stream was obtained, whether held from the posted file or opened
		/// through the callback, when the object is finalized.
		/// </summary>
		~UploadedFile()
		{
			// Errors while closing the stream are ignored.
			if (inputStream != null)
				try { inputStream.Close(); } catch {}
		}
	}
}
