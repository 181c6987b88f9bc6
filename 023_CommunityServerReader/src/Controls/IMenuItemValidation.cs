using CommunityServer.Components;

namespace CommunityServer.Reader.Controls
{
	/// <summary>
	/// Decides whether a navigation link is shown to the current user.
	/// </summary>
	public interface IMenuItemValidation
	{
		bool IsValid(CSLink link);
	}
}
