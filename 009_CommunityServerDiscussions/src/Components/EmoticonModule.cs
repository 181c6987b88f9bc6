using CommunityServer.Components;
using CommunityServer.Modules;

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
