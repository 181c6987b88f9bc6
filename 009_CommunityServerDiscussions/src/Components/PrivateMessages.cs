/*
 * Creates, addresses and deletes private messages, which are stored as forum posts.
 * AddPrivateMessagePost runs the forum pre-post and before-post events and writes the recipient
 * names onto the post. It then saves the post through ForumDataProvider, links the recipients to
 * the new thread, sends notifications and raises AfterPost. GetOriginalRecipient later reads the
 * recipients attribute written here, while reply addressing uses the provider's stored recipient
 * list for the thread.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	public class PrivateMessage : Thread
	{
		private ArrayList recipients = new ArrayList();

		public ArrayList Recipients
		{
			get { return recipients; }
			set { recipients = value; }
		}
	}


	public class PrivateMessages
	{
		public static void FormatPrivateMessagePost(ForumPost post)
		{
			post.FormattedBody = post.Body;
			CommunityServer.Components.CSEvents.PrePost(post, ObjectState.Create, ApplicationType.ForumServer);
			CommunityServer.Components.CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.ForumServer);
		}

		public static ForumPost AddPrivateMessagePost(ForumPost post, CommunityServer.Components.User author, ArrayList users)
		{
			FormatPrivateMessagePost(post);

			CSContext cscontext = CSContext.Current;
			if (cscontext.SiteSettings.EnableTrackPostsByIP)
				post.UserHostAddress = cscontext.Context.Request.UserHostAddress;

			ForumDataProvider fdp = ForumDataProvider.Instance();
			// Set before AddPost so the recipient names are already on the post being saved.
			AddRecipientsToExtendedAttributes(users, post);
			var threadPost = fdp.AddPost(post, author.UserID);
		    
            // Uses the returned post because its ThreadID is the one the recipient records and
            // notifications must point at.
            AddRecipients(users, threadPost);

			CSEvents.AfterPost(threadPost, ObjectState.Create, ApplicationType.ForumServer);

		    return threadPost;
		}

		public static void AddRecipients(ArrayList users, ForumPost post)
		{
			ForumDataProvider fdp = ForumDataProvider.Instance();
			fdp.CreatePrivateMessage(users, post.ThreadID);
            ForumEmailsProvider.Instance().PrivateMessageNotifications(post, users);
		}

		public static void AddRecipientsToExtendedAttributes(ArrayList users, ForumPost post)
		{
			StringBuilder userNames = new StringBuilder();
			// Skips null users and any name already found in the text built so far, so users
			// alice, bob, alice give "alice;bob" once the trailing separator is trimmed.
			foreach (CommunityServer.Components.User user in users)
				if (user != null && !userNames.ToString().Contains(user.Username))
					userNames.Append(user.Username + ";");

			// Now lets add the users to this post as an extended attribute.  This is really cheesy, as I would
			// like to just add this as a real property, but the extended attributes don't live anywhere that we 
			// have extended yet, and that would involve deeper modifications than we want to make right now....

			post.SetExtendedAttribute("recipients", userNames.ToString().Trim(';'));
		}

		public static string GetFormattedRecipients(int threadID, CommunityServer.Components.User replyTo, int authorId)
		{
			var users = GetRecipients(threadID, authorId);

			string formattedRecipients = null;
			// The dictionary is keyed by user ID. The user being replied to is added unless
			// already listed or the author, so stored {2: ann, 3: ben} with author 3 and replyTo 4
			// cy yields ann and cy.
			if (users[replyTo.UserID] == null && replyTo.UserID != authorId)
				users.Add(replyTo.UserID, replyTo.Username);

			foreach (string user in users.Values)
				formattedRecipients += user + ";";

			// Still null only when no recipient remains, which becomes an empty string.
			if (formattedRecipients == null)
				return "";

			return formattedRecipients.Trim(';');
		}

		public static HybridDictionary GetRecipients(int threadID, int author)
		{
			//Get list of users...
			ForumDataProvider fdp = ForumDataProvider.Instance();
			HybridDictionary users = fdp.GetPrivateMessageRecipients(threadID);

		   //remove author from reply list
			users.Remove(author);

			return users;

		}

		public static CommunityServer.Components.User GetOriginalRecipient(ForumPost message)
		{
            CommunityServer.Components.User recipientToReturn = null;
			ArrayList users = new ArrayList();

			if (message == null || String.IsNullOrEmpty(message.GetExtendedAttribute("recipients")))
				return recipientToReturn;

			string[] recipients = message.GetExtendedAttribute("recipients").Split(';');
			foreach (string recipient in recipients)
			{
				users.Add(Users.GetUser(recipient));
			}

			// With several names, the message author is dropped so another recipient comes first,
			// e.g. "alice;bob" sent by alice gives bob. A single name is returned as is.
			if (users.Count > 1)
			{
				var list = new ArrayList();
				foreach (CommunityServer.Components.User user in users)
				{
					if (user.UserID != message.UserID)
						list.Add(user);
				}
				users = list;
			}
			
			if(users != null && users.Count > 0)
				recipientToReturn = (CommunityServer.Components.User)(users[0]);

			return recipientToReturn;
		}

		public static void DeletePrivateMessages(int userID, ArrayList deleteList)
		{
			ForumDataProvider fdp = ForumDataProvider.Instance();
			fdp.DeletePrivateMessage(userID, deleteList);
		}
	}
}
