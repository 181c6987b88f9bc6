using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {
	/// <summary>
	/// Message Control Utility Helper function 
	/// </summary>
	public class MessagingControlUtility : CSControlUtility {

        private static MessagingControlUtility _messagingControlUtility;

        /// <summary>
        /// One shared instance is built once per AppDomain by the static constructor.
        /// </summary>
        static MessagingControlUtility() {
            _messagingControlUtility = new MessagingControlUtility();
        }

        /// <summary>
        /// Protected, so Instance() is the usual way in while subclasses can still derive from it.
        /// </summary>
        protected MessagingControlUtility() { }

        /// <summary>
        /// Gets an instance of the messaging control utility.
        /// </summary>
        /// <returns></returns>
        public static MessagingControlUtility Instance() {
            return _messagingControlUtility;
        }

		/// <summary>
		/// Retrieves Activity Message from currently registered data container
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual ActivityMessage GetCurrentActivityMessage(System.Web.UI.Control currentControl) {
			return this.GetCurrent<ActivityMessage>(currentControl);
		}

		/// <summary>
		/// Retrieves Conversation Message from currently registered data container
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual ConversationMessage GetCurrentConversationMessage(System.Web.UI.Control currentControl) {
			return this.GetCurrent<ConversationMessage>(currentControl);
		}

		/// <summary>
		/// Retrieves Profile Message from currently registered data container
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual ProfileMessage GetCurrentProfileMessage(System.Web.UI.Control currentControl) {
			return this.GetCurrent<ProfileMessage>(currentControl);
		}

		/// <summary>
		/// Retrieves Conversation from currently registered data container
		/// </summary>
		/// <param name="currentControl"></param>
		/// <returns></returns>
		public virtual Conversation GetCurrentConversation(System.Web.UI.Control currentControl) {
			return this.GetCurrent<Conversation>(currentControl);
		}

        /// <summary>
        /// Retrieves the status message, either from a specific user or the accessing user
        /// </summary>
        /// <param name="currentControl"></param>
        /// <param name="useAccessingUser"></param>
        /// <returns></returns>
        public virtual StatusMessage GetCurrentStatusMessage(System.Web.UI.Control currentControl, bool useAccessingUser)
        {
            //using the status message from the accessing user from the context will bypass all ctx checks
            if(useAccessingUser)
            {
                User user = GetCurrentCSContext(currentControl.Page).User;
                if (!user.IsAnonymous)
                {
                    StatusMessage accessingUserMessage = new StatusMessage(new StatusMessageDataProvider()) { Author = user };
                    accessingUserMessage.GetCurrentStatus();
                    return accessingUserMessage;
                }
                return null;
            }

            //find the status message, from ctx/user, if it exists
            DataContainer currentDataContainer = GetParentDataContainer(currentControl);

            // Walks outward through parent containers; the nearest container holding a status
            // message or a user wins.
            while (currentDataContainer != null)
            {
                if (currentDataContainer.Get<StatusMessage>() != null)
                {
                    return currentDataContainer.Get<StatusMessage>();
                }

                // A container holding a user but no status message gets that user's latest status,
                // fetched from the store.
                if (currentDataContainer.Get<User>() != null)
                {
                    User user = currentDataContainer.Get<User>();
                    StatusMessage message = new StatusMessage(new StatusMessageDataProvider()) { Author = user };
                    message.GetCurrentStatus();
                    return message;
                }

                currentDataContainer = GetParentDataContainer(currentDataContainer.Control);
            }

            // The page context is checked only after no container matched, and a status message
            // there comes before a user.
            StatusMessage statusMessage = GetPageContext(currentControl.Page).GetCurrent<StatusMessage>();
            if (statusMessage != null)
                return statusMessage;

            User u = GetPageContext(currentControl.Page).GetCurrent<User>();
            if (u != null)
            {
                StatusMessage message = new StatusMessage(new StatusMessageDataProvider()) { Author = u };
                message.GetCurrentStatus();
                return message;
            }

            return null;
        }
	}
}
