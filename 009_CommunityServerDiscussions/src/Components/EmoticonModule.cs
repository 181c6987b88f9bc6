using CommunityServer.Components;
// using CommunityServer.Modules; (no assembly holds this namespace; nothing of it is used here)

namespace CommunityServer.Discussions.Components
{
	public class EmoticonModule : BaseForumFormattedBodyModule
	{
		protected override void Format(ForumPost post)
		{
			// Posts are left unchanged when emoticons are turned off in site settings.
			if (CSContext.Current.SiteSettings.EnableEmoticons)
				post.FormattedBody = Transforms.EmoticonTransforms(post.FormattedBody);
		}
	}
}
