using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// A single post in a guestbook
	/// </summary>
	public class GBPost:Post 
	{
		public GBPost():base(){}

		private Section section = null;

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.GuestBook; }
		}

		/// <summary>
		/// The guestbook the post is in, read by its SectionID on first use.
		/// </summary>
		public override Section Section
		{
			get
			{
				if (section == null && SectionID > 0)
					section = GuestBookDataProvider.Instance().GetBook(SectionID, null);
				return section;
			}
			set { section = value; }
		}
	}
}
