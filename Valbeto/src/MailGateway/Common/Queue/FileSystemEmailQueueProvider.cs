/*
 * Stores each site's outgoing mail queue as one XML file per message, named by its queue id, in
 * one folder per settingsID. QueueEmail writes a file with zero tries that is due at once.
 * DequeueEmail reads the due files oldest first but removes none of them. The caller then calls
 * DeleteQueuedEmail on success or QueueSendingFailure on failure; the latter rewrites the try
 * count and next try time or deletes the file. All file work runs under one static lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Web;
using System.Xml;
using Valbeto.MailGateway.Common.Components;

namespace Valbeto.MailGateway.Common.Queue
{
    /// <summary>
    /// Keeps queued mail as files: App_Data/EmailQueue/{settingsID}/{id}.xml under the application
    /// root, each holding the message (MailMessageXml) with its failed tries and next try time.
    /// </summary>
    public class FileSystemEmailQueueProvider : EmailQueueProvider
    {
        /// <summary>
        /// Static, so providers with different roots still serialize their file access against each
        /// other.
        /// </summary>
        private static readonly object locker = new object();
        private readonly string root;

        public FileSystemEmailQueueProvider()
            : this(Path.Combine(Path.Combine(System.Web.Hosting.HostingEnvironment.IsHosted ? HttpRuntime.AppDomainAppPath : AppDomain.CurrentDomain.BaseDirectory, "App_Data"), "EmailQueue"))
        { }

        public FileSystemEmailQueueProvider(string root)
        {
            this.root = root;
        }

        private string Folder(int settingsID)
        {
            return Path.Combine(root, settingsID.ToString(CultureInfo.InvariantCulture));
        }

        public override void QueueEmail(MailMessage message, int settingsID)
        {
            // A message that is already a MailMessageXml is written as it is; any other message is
            // wrapped first.
            MailMessageXml mail = message as MailMessageXml ?? new MailMessageXml(message);
            lock (locker)
            {
                Directory.CreateDirectory(Folder(settingsID));
                // The new Guid names the file and is the queue id that DequeueEmail later returns.
                // Zero tries and a next try of now make the message due at once.
                Write(Path.Combine(Folder(settingsID), Guid.NewGuid().ToString() + ".xml"), mail.ToXml(), 0, DateTime.UtcNow);
            }
        }

        public override Dictionary<Guid, MailMessage> DequeueEmail(int count, int settingsID)
        {
            Dictionary<Guid, MailMessage> due = new Dictionary<Guid, MailMessage>();
            lock (locker)
            {
                if (!Directory.Exists(Folder(settingsID)))
                    return due;
                List<FileInfo> files = new List<FileInfo>(new DirectoryInfo(Folder(settingsID)).GetFiles("*.xml"));
                // Oldest creation time first, so with a count the earliest queued messages are the
                // ones taken.
                files.Sort(delegate(FileInfo a, FileInfo b) { return a.CreationTimeUtc.CompareTo(b.CreationTimeUtc); });
                foreach (FileInfo file in files)
                {
                    // Checked before reading, so a count of 0 or less never stops the loop. Files
                    // that are not yet due are read but not counted.
                    if (count > 0 && due.Count >= count)
                        break;
                    int tries;
                    DateTime nextTry;
                    string mail = Read(file.FullName, out tries, out nextTry);
                    // Nothing is removed here, so a later call returns the same due message again
                    // until it is deleted or marked failed.
                    if (nextTry <= DateTime.UtcNow)
                        due.Add(new Guid(Path.GetFileNameWithoutExtension(file.Name)), MailMessageXml.FromXml(mail));
                }
            }
            return due;
        }

        public override void DeleteQueuedEmail(Guid emailId)
        {
            lock (locker)
            {
                // Every site folder is searched because only the id is given.
                string file = Find(emailId);
                if (file != null)
                    File.Delete(file);
            }
        }

        public override void QueueSendingFailure(List<Guid> emailIds, int failureInterval, int numberOfTries)
        {
            lock (locker)
            {
                foreach (Guid id in emailIds)
                {
                    string file = Find(id);
                    if (file == null)
                        continue;
                    int tries;
                    DateTime nextTry;
                    string mail = Read(file, out tries, out nextTry);
                    // With numberOfTries 3, the first two failures rewrite the file with tries 1
                    // and 2 and a next try failureInterval minutes ahead. The third failure
                    // reaches 3 and deletes the file. A numberOfTries of 1 or less deletes the
                    // file on its first failure.
                    tries++;
                    if (tries >= numberOfTries)
                        File.Delete(file);
                    else
                        Write(file, mail, tries, DateTime.UtcNow.AddMinutes(failureInterval));
                }
            }
        }

        private string Find(Guid id)
        {
            if (!Directory.Exists(root))
                return null;
            // Only the direct subfolders of root are searched, and the first match wins.
            foreach (string folder in Directory.GetDirectories(root))
            {
                string file = Path.Combine(folder, id.ToString() + ".xml");
                if (File.Exists(file))
                    return file;
            }
            return null;
        }

        private static void Write(string file, string mailXml, int tries, DateTime nextTryUtc)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement queued = doc.CreateElement("queuedEmail");
            queued.SetAttribute("tries", tries.ToString(CultureInfo.InvariantCulture));
            // The time is kept as the ticks of a UTC time, which Read turns back into a Utc
            // DateTime without culture or time zone conversion.
            queued.SetAttribute("nextTry", nextTryUtc.Ticks.ToString(CultureInfo.InvariantCulture));
            XmlDocument mail = new XmlDocument();
            mail.LoadXml(mailXml);
            queued.AppendChild(doc.ImportNode(mail.DocumentElement, true));
            doc.AppendChild(queued);
            doc.Save(file);
        }

        private static string Read(string file, out int tries, out DateTime nextTryUtc)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement queued = doc.DocumentElement;
            tries = int.Parse(queued.GetAttribute("tries"), CultureInfo.InvariantCulture);
            nextTryUtc = new DateTime(long.Parse(queued.GetAttribute("nextTry"), CultureInfo.InvariantCulture), DateTimeKind.Utc);
            // The mail element is the only child Write appends, so the first child is the message
            // XML.
            return ((XmlElement)queued.FirstChild).OuterXml;
        }
    }
}
