using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Transforms emoticon text in the formatted body of an entry.
	/// </summary>
	public class EmoticonModule : BaseFilesFormattedBodyModule
	{
		protected override void Format( Entry e )
		{
			if( CSContext.Current.SiteSettings.EnableEmoticons )
				e.FormattedBody = Transforms.EmoticonTransforms( e.FormattedBody );
		}
	}
}
