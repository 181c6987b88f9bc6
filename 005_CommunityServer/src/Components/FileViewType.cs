namespace CommunityServer.Components
{
	public enum FileViewType
	{
		/// <summary>
		/// Preview is 0 and View is 1.
		/// </summary>
		Preview = 0,
		View = 1,
		/// <summary>
		/// Download: rendered without the viewing access check (see FileViewers.Render).
		/// </summary>
		Download = 2,
		// names the blogs (004) use: same meanings as above; appended values are new
		DefaultView = View,
		Thumbnail = Preview,
		// names the controls (007) use: same meanings as above; appended values are new
		Post = 3,
		PostAttachment = 4,
		Html = 5,
		Embed = 6,
		// names the wikis (033) use: the viewer's default (full) view
		Dynamic = View,
		Rendered = View,
		// names the media galleries (018) use: same meanings as above
		HighRes = View,
		Auto = View,
		IconSmall = Preview,
		Attachment = PostAttachment
	}
}
