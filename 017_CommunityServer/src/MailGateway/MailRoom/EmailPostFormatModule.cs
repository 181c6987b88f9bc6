/*
 * Hooks PreRenderPost in Init so that HTML posts rendered for either email target have their line
 * breaks turned into spaces.
 */
using System;
using System.Xml;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public class EmailPostFormatModule : ICSModule
	{
		#region ICSModule Members

		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreRenderPost += new CommunityServer.Components.CSPostEventHandler(this.csa_PreRenderPost);
		}

		#endregion


		protected void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			if (e.Target == PostTarget.Email || e.Target == PostTarget.EmailHtml)
			{
				Post post = content as Post;
				if (post != null && post.PostType == PostContentType.HTML)
				{
					// Removing the space before each newline first avoids double spaces: "a \nb"
					// becomes "a\nb", then "a b".
					content.FormattedBody = content.FormattedBody.Replace(" \n", "\n").Replace("\n", " ");
				}
			}
		}
	}
}
