/*
 * Static helpers for showing whether a user has read a conversation. HasRead searches the
 * conversation's ParticipantsRead for the user's id. StatusIcon turns that answer into an img tag,
 * using a localized text for both title and alt and the read or unread image from the current
 * skin's images folder.
 */
using System;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.Messages {
    public class MessagingFormatter {
        /// <summary>
        /// A private constructor keeps the class from being instantiated outside itself, leaving
        /// only the static members.
        /// </summary>
        private MessagingFormatter() {
        }

        private static string conversationStatusIcon = "<img title=\"{0}\" alt=\"{0}\" src=\"{1}\" />";

        /// <summary>
        /// Determine if a User has read a conversation.
        /// Anonymous users are always treated as having read it.
        /// </summary>
        public static bool HasRead(
            Conversation conversation,
            User user) {
            // Anonymous users and a null conversation both count as read, so they get the read
            // icon. A signed-in user with an empty or null reader list counts as unread.
            if(!user.IsAnonymous && conversation != null) {
                if(conversation.ParticipantsRead == null || conversation.ParticipantsRead.Count < 1)
                    return false;

                foreach(User reader in conversation.ParticipantsRead) {
                    if(reader.UserID == user.UserID)
                        return true;
                }

                return false;
            } else
                return true;
        }

        /// <summary>
        /// Returns the html for the read/unread conversation status icon.
        /// </summary>
        public static string StatusIcon(
            Conversation conversation,
            User user) {
            string iconPath = Globals.GetSkinPath() + "/images/";
            string icon = "";
            string alt = "";

            bool hasRead = HasRead(conversation, user);

            if(hasRead) {
                icon = "conversation.gif";
                alt = ResourceManager.GetString("IconAlt_ConversationRead");
            } else {
                icon = "conversation_notread.gif";
                alt = ResourceManager.GetString("IconAlt_ConversationNotRead");
            }

            icon = iconPath + icon;

            // The alt text fills both title and alt. For example, a read conversation yields an
            // img whose src is the skin path followed by /images/conversation.gif.
            return string.Format(conversationStatusIcon, alt, icon);
        }
    }
}
