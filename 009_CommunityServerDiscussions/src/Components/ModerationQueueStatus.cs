using System.Xml;
using System.Xml.Serialization;

namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Information about the status of content in the moderation queue.
    /// </summary>
    public class ModerationQueueStatus
    {
        /// <summary>
        /// Count of items in the queue.
        /// </summary>
        [XmlElement("count")]
        public int Count;
        /// <summary>
        /// Age, in minutes, of the oldest item in the queue.
        /// </summary>
        [XmlElement("ageInMinutes")]
        public int AgeInMinutes;
    }
}
