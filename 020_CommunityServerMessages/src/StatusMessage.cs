/*
 * Status message of one author that saves, loads and formats itself through an
 * IMessageDataProvider given at construction. Update sets the text, checks it, cleans it and saves
 * it, then takes Id and date from the stored record. GetCurrentStatus loads the latest status for
 * Author.
 */
using System;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
    [CLSCompliant(false)]
    public class StatusMessage : IActivityMessage
    {
        private readonly IMessageDataProvider provider;
        public DateTime DateCreated { get; set; }

        public Guid Id { get; set; }

        public User Author { get; set; }

        public string Body { get; set; }

        public StatusMessage(IMessageDataProvider provider)
        {
            this.provider = provider;
        }

        public void Update(string statusMessage)
        {
            this.Body = statusMessage;

            // The checks run on the raw text, before sanitizing.
            EnsureValidInstance();
            SanitizeBody();

            var msg = provider.Save(Author, Body);
            Id = msg.Id;
            DateCreated = msg.DateCreated;
        }

        private void SanitizeBody()
        {
            // Scrubs HTML (converting BBCode and emoticons), then censors, then formats the text
            // as a post, in that order.
            this.Body = HtmlScrubber.Clean(this.Body, convertBbcode: true, convertEmoticons: true);
            this.Body = Components.Transforms.CensorPost(Body);
            this.Body = Components.Transforms.FormatPostText(Body);
        }

        private void EnsureValidInstance()
        {
            // Throws NullReferenceException in each of the three cases, including text made only
            // of whitespace.
            if (this.Author == null)
                throw new NullReferenceException("Author cannot be null");
            if (this.Body == null)
                throw new NullReferenceException("Message cannot be null");
            if (this.Body.Trim().Length == 0)
                throw new NullReferenceException("Message cannot be null or empty.");
            
        }

        public IActivityMessage GetCurrentStatus()
        {
            // Needs Author to be set. With no stored status, a placeholder text and the current
            // local time are used and Id keeps its value.
            var currentStatus = provider.CurrentStatus(Author);
            if(currentStatus == null)
            {
                this.Body = "I haven't updated yet!";
                this.DateCreated = DateTime.Now;
            }
            else
            {
                this.Body = currentStatus.Body;
                this.Id = currentStatus.Id;
                this.DateCreated = currentStatus.DateCreated;
            }

            return this;
        }

        static public String GetDisplayFormat(IActivityMessage message, String timestampCssClass)
        {
            // Returns null unless an author, a body and a set creation date are present. Otherwise
            // it builds a profile link with the display name, then the body, then the formatted
            // time in a span with the given CSS class.
            if (message.Author != null && message.Body != null && message.DateCreated != DateTime.MinValue)
            {
                var format = "<a href=\"{0}\">{1}</a>: {2} <span class='{3}'>{4}</span>";
                var url = SiteUrls.Instance().UserProfile(message.Author.Username);
                return string.Format(format, url, message.Author.DisplayName, message.Body, 
                    timestampCssClass, Formatter.FormatTime(message.DateCreated));
            }

            return null;
        }
    }
}
