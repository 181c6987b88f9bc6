using System.Web;
using System.Data.SqlClient;

using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Models a file attached to a Wiki.
	/// </summary>
	public class File
	{
		private CommunityServer.Components.ICentralizedFile _file;

		private int _wikiID = -1;


		/// <summary>
		/// Initializes a new instance of the <see cref="File"/> class.
		/// </summary>
        /// <param name="wiki">The wiki.</param>
		/// <param name="file">The file.</param>
		public File(Wiki wiki, CommunityServer.Components.ICentralizedFile file)
		{
            // Only the wiki ID is kept, and the Wiki property looks the wiki up again on each
            // access, so a File never holds a stale Wiki object.
            _wikiID = wiki.ID;
			_file = file;
		}


		/// <summary>
		/// Gets the target wiki ID.
		/// </summary>
		/// <value>The target wiki ID.</value>
		public int WikiID
		{
			get { return _wikiID; }
		}

		/// <summary>
		/// Gets the target wiki.
		/// </summary>
		/// <value>The target wiki.</value>
		public Wiki Wiki
		{
			get { return Wikis.GetWiki(WikiID); }
		}


		/// <summary>
		/// Gets the file name.
		/// </summary>
		public string Name
		{
			get { return _file.FileName; }
		}

		/// <summary>
		/// Gets the file download URL.
		/// </summary>
		/// <value>The URL.</value>
		public string URL
		{
			get { return CommunityServer.Components.CentralizedFileStorageProvider.GetGenericDownloadUrl(_file); }
		}

		/// <summary>
		/// Gets the size of the file, measured in kilobytes.
		/// </summary>
		/// <value>The size of the file.</value>
		public double Size
		{
			// ContentLength is in bytes. For example, 1536 bytes gives 1.5. Floating-point
			// division keeps the fraction.
			get { return (double)_file.ContentLength / 1024.0; }
		}

        /// <summary>
		/// Gets the os file.
		/// </summary>
		/// <value>The os file.</value>
		public CommunityServer.Components.ICentralizedFile CentralizedFile
		{
			get { return _file; }
		}
	}
}
