using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Collapse Module... 
	/// 
	/// This is an example on how to layer in your own features without modifying the Communtity Server core code.
	/// 
	/// There exists a PreRenderPost event that can be assigned by creating a CSPostEventHandler and subscribing to the events feature as shown
	/// If the event is fired, you will have the Post Content and any CSPostEventArgs where an ApplicationPostType is passed with the event
	/// 
	/// From here, you could implement an event handler that allows you to handle the rendering of the data.
	/// 
	/// In Life, Collapse can be used to take away in-line Post data which the user does not ever want to see
	/// 
	/// </summary>
	public class CollapseModule : ICSModule
	{
		/// <summary>
		/// Add a Event to the CSApplication Object
		/// <code>
		/// csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
		/// </code>
		/// </summary>
		/// <param name="csa">The Community Server Application.</param>
		/// <param name="node">The Node for the module being updated... not currently used for CSModules</param>
		public void Init( CSApplication csa, XmlNode node )
		{
			csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
		}

		/// <summary>
		/// Implement a handler for the PreRenderPost event
		/// </summary>
		/// <param name="content">
		/// The Content Object... in this case its all we look at and we are looking for
		/// a Forum Post, but you only want to change it if its a forum post...
		/// </param>
		///<param name="e">
		/// Contains various data... for instance its where you can read (or set) the application type: e.ApplicationType
		/// </param>
		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			if (e.ApplicationType == ApplicationType.Forum)
			{
				ForumPost post = content as ForumPost;

				if (post != null)
				{
				
					int i = 1;
					// Every "[collapse" tag gets an id attribute made of the post ID and a running
					// number from 1. This keeps expanders from several posts on one page distinct.
					// For example, post 42's second tag becomes [collapse id="42_2"...
					int j = post.FormattedBody.ToLower().IndexOf("[collapse");
					string collapsableHtml = "<div class=\"ForumCollapsedReply\"><input id=\"ReplyExpander$1_tracker\" type=\"hidden\" value=\"True\" />[ <span style=\"cursor: hand\" onclick=\"return ExpanderPanel_Toggle('ReplyHolder$1','','ReplyExpander$1_tracker','','');\" >Click to expand</span> ]</div><div id=\"ReplyHolder$1\" class=\"ForumCollapsedReplyChild\" style=\"display:none;\">";
					string collapsableCustomHtml = "<div class=\"ForumCollapsedReply\"><input id=\"ReplyExpander$1_tracker\" type=\"hidden\" value=\"True\" />[ <span style=\"cursor: hand\" onclick=\"return ExpanderPanel_Toggle('ReplyHolder$1','','ReplyExpander$1_tracker','','');\" >$3</span> ]</div><div id=\"ReplyHolder$1\" class=\"ForumCollapsedReplyChild\" style=\"display:none;\">";
					string collapsableCloseHtml = "</div>";

					while (j != -1)
					{
						post.FormattedBody = post.FormattedBody.Insert(j + 9, " id=\"" + post.PostID + "_" + i + "\"");
						i++;
						// The search resumes 9 characters past the tag just handled, which is the
						// length of "[collapse". This skips the match that was just tagged.
						j = post.FormattedBody.ToLower().IndexOf("[collapse", (j + 9));
					}

					// The order matters. The custom-title form is replaced first, then the plain
					// form, then the closing tags. $1 and $3 are groups captured by these regexes.
					post.FormattedBody = CSRegex.Collapse01Regex().Replace(post.FormattedBody, collapsableCustomHtml);
					post.FormattedBody = CSRegex.Collapse02Regex().Replace(post.FormattedBody, collapsableHtml);
					post.FormattedBody = CSRegex.Collapse03Regex().Replace(post.FormattedBody, collapsableCloseHtml);
				}
			}
		}
	}
}
