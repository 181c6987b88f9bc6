/*
 * Describes one file attached to a post: its name, content type, size, image size, owner and post,
 * plus either a remote URL or a lookup into centralized file storage. Constructors fill it from an
 * upload, a stream, a remote URL or another attachment. File resolves storage lazily, using the
 * post store once PostID is positive or the temporary store while only TemporaryID is set, and Url
 * and OpenReadStream both go through it unless the attachment is remote.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using Valbeto.Common.Components;
using CommunityServer.Configuration;
namespace CommunityServer.Components
{
	public class PostAttachment
	{
		public PostAttachment()
		{
		}

		public PostAttachment( string fileName, string contentType, long length )
		{
			this.Length = length;
			this.ContentType = contentType;
			this.FileName = fileName;
		}

		/// <summary>An attachment whose data is in the given stream (an upload through a web service).</summary>
		public PostAttachment( string fileName, string contentType, Stream content ) : this( fileName, contentType, content.Length )
		{
			// Length was already read from content before this body runs, so the stream must
			// report a length; Content keeps the same stream object.
			this.Content = content;
		}

		/// <summary>
		/// The attachment's data while it is uploaded or read from a file storage; null otherwise.
		/// </summary>
		public Stream Content { get; set; }

		public PostAttachment( string url )
		{
			try
			{
				// Asks the remote server for the file and takes Length and ContentType from the
				// response. If anything in this block fails, the catch keeps the URL as FileName,
				// sets Length to -1 and gets ContentType from MimeTypeConfiguration for the URL.
				using( HttpWebResponse response = Valbeto.Common.Components.TRequest.GetResponse( url ) )
				{
					this.Length = (int)response.ContentLength;
					this.ContentType = response.ContentType;
					this.FileName = url;
					this.Height = 0;
					this.Width = 0;
					this.IsRemote = true;
						
					response.Close();
				}
			}
			catch
			{
				this.Length = -1;
				this.FileName = url;;
				this.ContentType = MimeTypeConfiguration.GetMimeType(this.FileName) ;
				this.Height = 0;
				this.Width = 0;
				this.IsRemote = true;
			}
		}

		public PostAttachment( PostAttachment postAttachment )
		{
			this.Length = postAttachment.Length;
			this.ContentType = postAttachment.ContentType;
			this.FileName = postAttachment.FileName;
			
			this.Height = postAttachment.Height;
			this.Width = postAttachment.Width;
			this.FriendlyFileName = postAttachment.FriendlyFileName;
			this.IsRemote = postAttachment.IsRemote;
			this.PostID = postAttachment.PostID;
			this.UserID = postAttachment.UserID;
			// Content refers to the same Stream object, so both attachments share its read
			// position.
			this.Content = postAttachment.Content;

			if( postAttachment.HasDateCreated )
			{
				this.DateCreated = postAttachment.DateCreated;
			}
		}

		public PostAttachment( HttpPostedFile postedFile )
		{
			this.Length = postedFile.ContentLength;
			this.ContentType = postedFile.ContentType;
			this.Content = postedFile.InputStream;
			// Keeps only the text after the last backslash: C:\docs\a.png becomes a.png; a name
			// without a backslash gives LastIndexOf -1, so the whole name is kept.
			this.FileName = postedFile.FileName.Substring( postedFile.FileName.LastIndexOf("\\") + 1 );
		}

		public string Url
		{
			get 
			{
				// A remote attachment's FileName holds its URL, so it is returned as is; a stored
				// one whose File cannot be resolved yields an empty string.
				if( this.IsRemote )
				{
					return FileName;
				}
				if( File != null )
				{
					return CentralizedFileStorageProvider.GetGenericDownloadUrl(File);
				}
				return string.Empty;
			}
		}
		public System.IO.Stream OpenReadStream()
		{
			if( !IsRemote && File != null )
			{
				return File.OpenReadStream();
			}
			return null;
		}

		private long _length;
		public long Length
		{
			get { return this._length; }
			set { this._length = value; }
		}
		
		private string _contentType;
		public string ContentType
		{
			get { return this._contentType; }
			// Normalizes the type, so image/pjpeg is stored as image/jpeg; a null value throws
			// here because Replace is called on it.
			set { this._contentType = value.Replace("pjpeg", "jpeg"); }
		}

		private string _fileName;
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		private string _friendlyfileName;
		public string FriendlyFileName
		{
			get
			{
				// Until a friendly name is set, FileName is shown instead.
				if( _friendlyfileName == null )
					return FileName;

				return _friendlyfileName;
			}
			set { _friendlyfileName = value; }
		}

		private bool _isRemote = false;
		
		public bool IsRemote
		{
			get {return _isRemote;}
			set {_isRemote = value;}
		}

		private ICentralizedFile _file = null;
		public ICentralizedFile File
		{
			get
			{
				// A null lookup result is not cached, so a later access tries again, for instance
				// after PostID has been set.
				if( _file == null && !IsRemote)
				{	
					if(PostID > 0)
					{
                        _file = CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments").GetFile(PostAttachments.MakePath(PostID), FileName);
					}
					else if(TemporaryID != Guid.Empty)
					{
                        _file = CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments.Temporary").GetFile(PostAttachments.MakePath(TemporaryID), FileName);
					}
				}

				return _file;
			}

			set { _file = value; }
		}

		private int _postID = 0;

		public int PostID
		{
			get	{ return this._postID; }
			set	{ this._postID = value; }
		}

		private int _sectionID = 0;

		public int SectionID
		{
			get	{ return this._sectionID; }
			set	{ this._sectionID = value; }
		}

		private int _userID = 0;
		public int UserID
		{
			get { return this._userID; }
			set	{ this._userID = value; }
		}

		private Guid _temporaryId = Guid.Empty;
		public Guid TemporaryID
		{
			get { return _temporaryId; }
			set { _temporaryId = value; }
		}

		private DateTime _created;
		public DateTime DateCreated
		{
			get { return _created; }
			set { _created = value; }
		}

		/// <summary>
		/// Returns true if the attachment is an image
		/// </summary>
		public bool IsImage
		{
			// Matches image anywhere in the type, so image/png counts.
			get { return(this.ContentType != null && this.ContentType.IndexOf("image") > -1); }
		}
			
		private int _height;
		public int Height
		{
			get	{ return this._height; }
			set	{ this._height = value; }
		}
		private int _width;
		public int Width
		{
			get	{ return this._width; }
			set	{ this._width = value; }
		}

		public bool HasDateCreated
		{
			get
			{
				try
				{
					return (DateCreated.Year > 0);
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
