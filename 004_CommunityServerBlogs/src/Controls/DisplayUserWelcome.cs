/*
 * Appends a pipe-separated link to the signed-in user's private messages, worded by the unread
 * count, to the "PrivateMessages" control. When private messages are off for the user, that
 * control is hidden instead. Anonymous requests return at once and leave the control untouched.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;

using CommunityServer.Blogs;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Control for rendering a link to the current user's private messages
	/// </summary>
	public class DisplayUserWelcome : WeblogThemedControl
	{
		/// <summary>
		/// Captured when the control is constructed, so it holds the context of the request that
		/// built it.
		/// </summary>
		private CSContext csContext = CSContext.Current;
		
		protected override void AttachChildControls()
		{
			int unreadCount = 0;
			
			string unreadString = "";

            if (!csContext.Context.Request.IsAuthenticated)
                return;

			Control privateMessages = this.FindControl("PrivateMessages");
			if (privateMessages != null)
			{
                    if (Users.EnablePM(csContext.User))
					{
						unreadCount = UserMessages.UnreadMessagesCount(csContext.User.UserID);
					
						// The unread wording is used for counts above zero; zero uses the general
						// messages text.
						if (unreadCount > 0)
						{
							unreadString = string.Format(CommunityServer.Components.ResourceManager.GetString("PrivateMessage_Unread"), unreadCount);
						}
						else
						{
							unreadString = string.Format(CommunityServer.Components.ResourceManager.GetString("PrivateMessages_Messages"), unreadCount.ToString());
						}
						
						unreadString = "<a href=\"" + Globals.GetSiteUrls().UserPrivateMessages + "\">" + unreadString + "</a>";
						
                        // Add pipe seperator
                        privateMessages.Controls.Add(new LiteralControl(" | " + unreadString));
					}
					else
					{
						privateMessages.Visible = false;
					}
			}		
		}
	}
}
