/*
 * Wraps a centrally stored file with the id of its forum, exposing the file's name, download URL
 * and size in kilobytes.
 */
namespace CommunityServer.Discussions.Components
{
	using CommunityServer.Components;

	public class ForumFile
	{
		private ICentralizedFile _file = null;
		private int _forumId = -1;

		public ForumFile(Forum forum, ICentralizedFile file)
		{
			// Only the SectionID is kept, so a null forum throws here, and the Forum property
			// looks the forum up again on every read.
			_forumId = forum.SectionID;
            _file = file;
		}

		public int ForumId
		{
			get { return _forumId; }
		}

		public Forum Forum
		{
			get { return Forums.GetForum(_forumId); }
		}

		public string Name
		{
			get { return _file.FileName; }
		}

		public string URL
		{
			get { return CommunityServer.Components.CentralizedFileStorageProvider.GetGenericDownloadUrl(_file); }
		}

		public double Size
		{
			// Converts bytes to fractional kilobytes; 1536 bytes gives 1.5.
			get { return _file.ContentLength / 1024d; }
            
		}

        public ICentralizedFile CentralizedFile
        {
            get { return _file; }
        }
	}
}
