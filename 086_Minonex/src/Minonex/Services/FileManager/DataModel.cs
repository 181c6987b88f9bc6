/*
 * Declares the shared status, file-type and view-target enums, and the parameterless delegates
 * used to notify listeners of renames, uploads and new folders.
 */
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Runtime.Remoting;
using Minonex.Remoting.FileManager;

 
namespace Minonex.Services.FileManager
{
	#region Delegates and Enums

	public enum StatusCode { SUCCESS, WARNING, ERROR, NULL };
	public enum FileType { TEXTFILE, IMAGEFILE, BINARYFILE };
	public enum ViewTarget { IMAGE, FILE, FOLDER };

	public delegate void FileOrFolderRenamedEventHandler();
	public delegate void NewFileUploadedEventHandler();
	public delegate void NewDirectoryAddedEventHandler();

	#endregion
}
