/*
 * Plain holder for a theme page's name, page and directory, with no checks on the values set.
 */
namespace CommunityServer.Urls
{
	public class ThemePage
	{
		private string _name;
		private string _page;
		private string _directory;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Page
		{
			get { return _page; }
			set { _page = value; }
		}

		public string Directory
		{
			get { return _directory; }
			set { _directory = value; }
		}
	}
}
