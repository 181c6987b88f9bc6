using System;
using System.Collections.Generic;
using Valbeto.MailGateway.Common.Components;

namespace Valbeto.MailGateway.Common.Configuration
{
    /// <summary>What a site tells the mail gateway about itself: name, address, mail accounts and attachment limits.</summary>
    [Serializable]
    public class SiteConfiguration
    {
        private string siteName;
        private string siteUrl;
        private string mailRoomVersion;
        private List<MailAccount> accounts = new List<MailAccount>();
        private int maxAttachmentsPerMessage;
        private int maxAttachmentBytes;

        public string SiteName { get { return siteName; } set { siteName = value; } }
        public string SiteUrl { get { return siteUrl; } set { siteUrl = value; } }

        /// <summary>Version of the site's mail room (see SetMailRoomVersion).</summary>
        public string MailRoomVersion { get { return mailRoomVersion; } set { mailRoomVersion = value; } }

        public List<MailAccount> Accounts { get { return accounts; } set { accounts = value; } }
        public int MaxAttachmentsPerMessage { get { return maxAttachmentsPerMessage; } set { maxAttachmentsPerMessage = value; } }
        public int MaxAttachmentBytes { get { return maxAttachmentBytes; } set { maxAttachmentBytes = value; } }

        /// <summary>Takes the version of the assembly that holds type as the mail room version.</summary>
        public void SetMailRoomVersion(Type type)
        {
            mailRoomVersion = type.Assembly.GetName().Version.ToString();
        }
    }
}
