/*
 * Turns a discussion post into an outgoing mail Message for one list member, sent from and to that
 * user.
 */
using CommunityServer.Components;
using CommunityServer.Discussions.Components;


namespace CommunityServer.Mail.Common.Components
{
	public class MessageGenerator
	{
		public static Message PostToMessage(Post post, MailingList list, User user)
		{

			Message msg = new Message();
			msg.FromName = user.Username;
			msg.FromAddress = user.Email;
			msg.ToAddress = user.Email;
			// For example, list "Dev" and post subject "Hello" give "[Dev] Hello".
			msg.Subject = "[" + list.Name + "] " + post.Subject;
			msg.Body = post.FormattedBody;

			// HTML is used only when both hold. An HTML post to a user with EnableHtmlEmail off
			// goes out as Text.
			if(user.EnableHtmlEmail && post.PostType == PostContentType.Html)
				msg.BodyFormat = MailFormat.Html;
			else
				msg.BodyFormat = MailFormat.Text;
			
			msg.Priority = MailPriority.Normal;
			msg.PostID = post.PostID;
			msg.ReplyPostID = post.ParentID;
			msg.ListAddress = list.EmailAddress;
			msg.UserID = user.UserID;

			return msg;
		}
	}
}
