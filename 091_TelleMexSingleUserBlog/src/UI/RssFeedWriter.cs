using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI
{
    /// <summary>
    /// Writes posts as an RSS 2.0 feed of the blog.
    /// </summary>
    public class RssFeedWriter
    {
        /// <summary>
        /// One item per post in the given order; null entries (posts gone since listing) are
        /// skipped. The writer is flushed, not closed.
        /// </summary>
        public void WriteFeed(XmlWriter writer, IList posts)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("rss");
            writer.WriteAttributeString("version", "2.0");
            writer.WriteStartElement("channel");
            writer.WriteElementString("title", BlogConfigurationSettings.BlogTitle);
            writer.WriteElementString("link", Globals.UrlStartPath);
            writer.WriteElementString("description", BlogConfigurationSettings.BlogSubTitle);
            writer.WriteStartElement("image");
            writer.WriteElementString("url", Globals.RssFeedImagePath);
            writer.WriteElementString("title", BlogConfigurationSettings.BlogTitle);
            writer.WriteElementString("link", Globals.UrlStartPath);
            writer.WriteEndElement();

            foreach (Post post in posts)
            {
                if (post == null)
                    continue;
                string link = UrlFormatter.FormatUri(post);
                writer.WriteStartElement("item");
                writer.WriteElementString("title", post.DisplayName);
                writer.WriteElementString("link", link);
                writer.WriteStartElement("guid");
                writer.WriteAttributeString("isPermaLink", "true");
                writer.WriteString(link);
                writer.WriteEndElement();
                writer.WriteElementString("pubDate", ToUniversalTime(post.DateCreated).ToString("r", CultureInfo.InvariantCulture));
                writer.WriteElementString("description", post.Description);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
        }

        /// <summary>
        /// Post dates are in the blog's zone; RSS dates are universal. If the zone is unknown the
        /// date is used as it is.
        /// </summary>
        private static DateTime ToUniversalTime(DateTime blogTime)
        {
            try
            {
                return TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName).ToUniversalTime(blogTime);
            }
            catch
            {
                return blogTime;
            }
        }
    }
}
