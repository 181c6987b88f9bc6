using System;
using System.ComponentModel;

using CommunityServer.Common;
using ICSComponents = CommunityServer.Components;

namespace CommunityServer.Messages {
	/// <summary>
	/// Container for storing profile messages.
	/// </summary>
    [Serializable]
    public class ProfileMessage : ICSComponents.MessageBase {

        /// <summary>
        /// The user who received the message; Url uses it to choose between the announcements and
        /// comments pages.
        /// </summary>
        private ICSComponents.User _recipient;
        /// <summary>
        /// Gets and sets the user that the message was published to.
        /// </summary>
        public ICSComponents.User Recipient {
            get { return _recipient; }
            set { _recipient = value; }
        }

        private ProfileMessageType? _type = null;
        /// <summary>
        /// Gets or sets the profile message type.
        /// </summary>
        public ProfileMessageType? Type {
            get { return _type; }
            set {
                _type = value;
            }
        }

        /// <summary>
        /// Lets base.Copy create a ProfileMessage, so the cast in Copy succeeds and the extra
        /// fields can be copied.
        /// </summary>
        protected override ICSComponents.MessageBase CreateInstance() {
            return new ProfileMessage();
        }

        public override ICSComponents.MessageBase Copy() {
            ICSComponents.MessageBase newMessage = base.Copy();
            ProfileMessage profileMessage = newMessage as ProfileMessage;
            if(profileMessage != null) {
                // Recipient is copied by reference, so the copy and the original share one User.
                profileMessage.Recipient = this.Recipient;
                profileMessage.Type = this.Type;
            }

            return newMessage;
        }

        /// <summary>
        /// Saves a profile message and publishes to the specified user's inbox.
        /// </summary>
        public ProfileMessage PublishTo(ICSComponents.User user) {
            ArgumentHelper.AssertNotNull(user, "user");

            return PublishTo(user.UserID);
        }

        /// <summary>
        /// Saves a profile message and publishes to the user in the specified id's inbox.
        /// </summary>
        public ProfileMessage PublishTo(int userId) {
            // Ids of zero or less are rejected before anything is published.
            ArgumentHelper.AssertGreaterThanZero(userId, "userId", ExceptionMessage.UserIdMustBeGreaterThanZero);

            return Messaging.PublishProfileMessage(this, userId);
        }

        /// <summary>
        /// Gets the url to view the profile message.
        /// </summary>
        /// <returns>Url to view profile message.</returns>
        public override string Url() {

            // Any message that has not been saved, or that lacks a recipient or author, gets an
            // empty url.
            if(this.Id != Guid.Empty && this.Recipient != null && this.Author != null) {
                // A message an author posts to their own profile counts as an announcement; a
                // message posted to another user's profile counts as a comment.
                if(this.Recipient.UserID == Author.UserID)
                    return ICSComponents.SiteUrls.Instance().UserAnnouncements(this.Recipient.Username);
                else
                    return ICSComponents.SiteUrls.Instance().UserComments(this.Recipient.Username);
            }

            return string.Empty;
        }
	}
}
