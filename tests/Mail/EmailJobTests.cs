/*
 * Tests that a password-change mail is queued and then sent by EmailJob to a local SMTP server.
 * Each test copies Emails.xml into a temporary site and puts SiteSettings for the server's
 * loopback port into the current context. It also swaps CommonDataProvider's private static
 * default for an in-memory provider; Dispose puts null back and stops the server and site. The
 * settings field is static because the nested provider reads it.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.MailRoom.Components;
using netDumbster.smtp;
using Tests.Core;
using Xunit;

namespace Tests.Mail
{
    // The platform's mail (017): a message built from web/CommunityServer's Emails.xml is queued, and the EmailJob task
    // sends the site's queue to the SMTP server of its settings (a local netDumbster). The site's settings come from a
    // data provider in memory.
    [Collection("CoreInfrastructure")]
    public class EmailJobTests : IDisposable
    {
        /// <summary>
        /// Three levels above the test binaries, then web/CommunityServer, where the mail templates
        /// are read from.
        /// </summary>
        private static readonly string Web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "web", "CommunityServer");
        private readonly CoreSite site = new CoreSite();
        /// <summary>
        /// A random loopback port avoids clashes; the settings take it as text.
        /// </summary>
        private readonly SimpleSmtpServer smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        private static SiteSettings settings;

        public EmailJobTests()
        {
            File.Copy(Path.Combine(Web, "Languages", "en-US", "Emails.xml"), Path.Combine(site.Root, "Languages", "en-US", "Emails.xml"));
            settings = new SiteSettings { SettingsID = 7, SiteName = "Dev", SiteUrl = "http://127.0.0.1/", AdminEmailAddress = "admin@example.org",
                SmtpServer = "127.0.0.1", SmtpPortNumber = smtp.Configuration.Port.ToString() };
            CSContext.Current.SiteSettings = settings;
            // Comes after the settings are set, because the provider returns the static settings
            // field.
            Use(new SiteProvider());
        }

        [Fact]
        public void AQueuedMailIsSentByTheEmailJob()
        {
            User ann = new User { Username = "ann", Email = "ann@example.org" };
            ann.Profile.Language = "en-US";
            ann.Profile.CommonName = "Ann";
            Emails.UserPasswordChanged(ann, "n3w");
            // Nothing has been sent yet: UserPasswordChanged only queues the mail.
            Assert.Equal(0, smtp.ReceivedEmailCount);

            // The job gets an empty task element; the mail reaches the server only through this
            // call.
            new EmailJob().Execute(new XmlDocument().CreateElement("task"));

            SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
            Assert.Equal("Dev: your password was changed", mail.Subject);
            Assert.Equal("admin@example.org", mail.FromAddress.Address);
            Assert.Equal("ann@example.org", Assert.Single(mail.ToAddresses).Address);
            Assert.Contains("account ann at Dev", mail.MessageParts[0].BodyData);
        }

        public void Dispose()
        {
            Use(null);
            smtp.Dispose();
            site.Dispose();
        }

        private static void Use(CommonDataProvider provider)
        {
            // Replaces the cached default instance; passing null clears it again.
            typeof(CommonDataProvider).GetField("_defaultInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, provider);
        }

        private class SiteProvider : CommunityServer.Data.SqlCommonDataProvider
        {
            public SiteProvider() : base("dbo", "") { }
            /// <summary>
            /// Only settings id 7 exists, and any id loads the same settings. Event log writes are
            /// dropped.
            /// </summary>
            public override int[] GetSettingIDs() { return new[] { settings.SettingsID }; }
            public override SiteSettings LoadSiteSettings(int settingsID) { return settings; }
            public override void WriteEventLogEntry(EventLogEntry entry) { }
        }
    }
}
