/*
 * Removes a title block from HTML posts before they are processed: the text from the first
 * <center> tag through the end of the next <center> tag.
 */
using System;

using CommunityServer.Components;
using CommunityServer.Discussions.Components;


using System.Xml;

namespace CommunityServer.MailGateway.Components
{
	public class StripTitleModule : ICSModule
	{
		public void Init (CSApplication csa, XmlNode node)
        {
            csa.PreProcessPost += new CSPostEventHandler(csa_PreProcessPost);
        }


		#region Content Moderation.  Strip Titles in Posts.

			protected void csa_PreProcessPost(IContent content, CSPostEventArgs e)
		   {
			   Post post = content as Post;
			   
			   if (post != null)
			   {
				   if (post.PostType == PostContentType.HTML)
				   {

					   string formattedbody;
					   formattedbody = post.FormattedBody.ToLower();

					   int StartPos = formattedbody.IndexOf("<center>");
					   if (StartPos == -1)
						   return;

					   int TitleStart = formattedbody.IndexOf("<center>", StartPos + 1);
					   if (TitleStart == -1)
						   return;

					   int TitleEnd = formattedbody.IndexOf(">", TitleStart + 1);
					   // For '<center>T</center><center>B', StartPos is 0, TitleStart is 18 and
					   // TitleEnd is 25, so the 26 characters before 'B' are cut. Only one block
					   // is sought, and Replace drops any identical copies.
					   string TitleBlockRemoved = post.FormattedBody.Substring(StartPos, (TitleEnd - StartPos + 1));

					   post.FormattedBody = post.FormattedBody.Replace(TitleBlockRemoved, string.Empty);

				   }
			   }
		   }

		#endregion
	}
}
