using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Appends a div with style clear:both to the end of the body of all HTML posts.
	/// </summary>
	public class FloatClearingModule : ICSModule
	{
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreRenderPost += new CSPostEventHandler(this.csa_PreRenderPost);
		}

		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;

			if((post != null) && (post.PostType == PostContentType.HTML))
			{
				// This runs on every pre-render, so the div is appended each time the post passes
				// through this event.
				content.FormattedBody +="<div style=\"clear:both;\"></div>";
			}
		}
	}
}
