using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// A comparison control that compares particular properties of the data contained in
	/// a Category together.
	/// </summary>
	public class PostCategoryPropertyComparison : CommunityServer.Controls.PostCategoryPropertyComparison
	{
	}
}
