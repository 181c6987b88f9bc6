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
	}
}
