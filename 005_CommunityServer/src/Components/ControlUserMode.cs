/*
 * Names the role a control acts for: plain user, moderator, administrator, or owner, system
 * administrator or user of blogs, galleries and calendars.
 */
namespace CommunityServer.Components 
{
	/// <summary>
	/// Summary description for ControlUserMode.
	/// </summary>
	public enum ControlUserMode
	{
		User,
		Moderator,
		Administrator,
		BlogOwner,
		BlogSystemAdministrator,
		BlogUser,
		GalleryOwner,
		GallerySystemAdministrator,
		GalleryUser,
		CalendarOwner,
		CalendarSystemAdministrator,
		CalendarUsers
	}
}
