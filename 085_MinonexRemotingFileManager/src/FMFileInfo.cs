using System;
using System.IO;

namespace Minonex.Remoting.FileManager
{
	/// <summary>
	/// FileInfo: what the file manager pages show of a file (name, folder, extension); passed by
	/// value over remoting like FMDirectoryInfo.
	/// </summary>
	[Serializable]
	public struct FMFileInfo{
		private string _FullName;

		public string FullName {
			get {return _FullName;}
		}

		private string _Name;

		public string Name {
			get {return _Name;}
		}

		private string _DirectoryName;

		public string DirectoryName {
			get {return _DirectoryName;}
		}

		private string _Extension;

		public string Extension {
			get {return _Extension;}
		}

		/// <summary>
		/// Any failure to resolve the path is reported as CannotReadException carrying the path.
		/// </summary>
		public FMFileInfo(string FullPath){
			try{
				FileInfo fi = new FileInfo(FullPath);
				this._FullName=fi.FullName;
				this._Name=fi.Name;
				this._DirectoryName=fi.DirectoryName;
				this._Extension=fi.Extension;
			}catch(Exception){
				throw new CannotReadException(FullPath);
			}
		}
	}
}

namespace Minonex.Remoting.FileManager
{
	/// <summary>
	/// A file or folder the file manager could not read; carries the path across the remoting
	/// boundary like QuotaExceededException carries its sizes.
	/// </summary>
	[Serializable]
	public class CannotReadException : Exception{
		public string path;

		public CannotReadException(string path) : base(path){
			this.path=path;
		}
		public CannotReadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base( info,context ){
			this.path = info.GetString( "path" );
		}
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
			base.GetObjectData( info, context );
			info.AddValue( "path", this.path );
		}
	}
}

namespace Minonex.Remoting.FileManager
{
	/// <summary>A folder that still has entries was to be deleted without deleting what it holds.</summary>
	[Serializable]
	public class NonEmptyFolderException : Exception{
		public string folder;

		public NonEmptyFolderException(string folder) : base(folder){
			this.folder=folder;
		}
		public NonEmptyFolderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base( info,context ){
			this.folder = info.GetString( "folder" );
		}
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
			base.GetObjectData( info, context );
			info.AddValue( "folder", this.folder );
		}
	}

	/// <summary>A path outside the site's folders (the file manager works inside them only).</summary>
	[Serializable]
	public class OutOfFileSystemException : Exception{
		public string path;

		public OutOfFileSystemException(string path) : base(path){
			this.path=path;
		}
		public OutOfFileSystemException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base( info,context ){
			this.path = info.GetString( "path" );
		}
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
			base.GetObjectData( info, context );
			info.AddValue( "path", this.path );
		}
	}
}
