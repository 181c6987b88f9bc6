using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Bit values, so Section, User and Post can be tested apart.
	/// </summary>
	[Flags]
	public enum FavoriteType
	{
		None = 0,
		Section = 1,
		Post = 4,
		User = 2,
		// names the forums (009) use (same meanings)
		Forum = Section,
		ForumPost = Post,
		// names the controls (007) use: same meanings as above; appended values are new
		Sections = Section,
		// the name the media galleries (018) use
		MediaGallery = Section
	}
}
