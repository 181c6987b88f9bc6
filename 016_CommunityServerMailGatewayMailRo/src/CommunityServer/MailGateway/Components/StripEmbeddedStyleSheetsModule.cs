/*
 * Hooks into post pre-processing and removes inline style blocks from the formatted body of HTML
 * posts. Init reads the optional stripJustEmails attribute and subscribes the handler. The handler
 * decides which posts qualify, and RemoveEmbeddedStyleSheet strips one block at a time, calling
 * itself until none remain.
 */
using System;

using CommunityServer.Components;
using CommunityServer.Discussions.Components;


using System.Xml;

namespace CommunityServer.MailGateway.Components
{
	public class StripEmbeddedStyleSheetsModule : ICSModule
	{
		/// <summary>
		/// Defaults to true, and bool.TryParse sets it to false when the attribute value cannot be
		/// parsed.
		/// </summary>
		protected bool stripJustEmails = true;

		public void Init(CSApplication csa, XmlNode node)
		{
			if (node.Attributes["stripJustEmails"] != null)
				bool.TryParse(node.Attributes["stripJustEmails"].Value, out stripJustEmails);

			csa.PreProcessPost += new CSPostEventHandler(csa_PreProcessPost);
		}


		#region Content Moderation.  Strip Embedded Style Sheets in Posts.

		protected void csa_PreProcessPost(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;

			if (post != null)
			{
				// With the flag true, every HTML post is stripped; with it false, only posts whose
				// 'source' attribute is 'email'.
				if (!stripJustEmails && post.GetExtendedAttribute("source") != "email") return;

				if (post.PostType == PostContentType.HTML)
				{
					post.FormattedBody = RemoveEmbeddedStyleSheet(post.FormattedBody);
				}
			}
		}


		protected string RemoveEmbeddedStyleSheet(string inboundmessage)
		{
			int StartPos;

			// Only a bare '<style>' tag in any case matches; a tag with attributes is left alone.
			StartPos = inboundmessage.ToLower().IndexOf("<style>");

			if (StartPos == -1)
				return inboundmessage;

			int StyleBeginEnd;

			StyleBeginEnd = inboundmessage.ToLower().IndexOf("</style>", StartPos + 1);
			if (StyleBeginEnd == -1)
				return inboundmessage;

			int StyleEndEnd;

			StyleEndEnd = inboundmessage.IndexOf(">", StyleBeginEnd + 1);

			string StyleSheetRemoved;


			// For 'a<style>x</style>b', StartPos is 1 and StyleEndEnd is 16, so 16 characters are
			// cut and 'ab' remains.
			StyleSheetRemoved = inboundmessage.Substring(StartPos, (StyleEndEnd - StartPos + 1));

			string RetMessage;

			RetMessage = inboundmessage.Replace(StyleSheetRemoved, string.Empty);

			RetMessage = RemoveEmbeddedStyleSheet(RetMessage);
			//This is a recursive call necessary because we need to strip ALL of the text
			//might as well have the function do it instead of executing it multiple times for no reason.

			return RetMessage;
		}

		#endregion
	}
}
