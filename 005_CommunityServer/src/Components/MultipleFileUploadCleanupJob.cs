/*
 * Scheduled task that expires multiple-file upload contexts, running the expiry at most once per
 * configured window of hours.
 */
using System;
using System.Xml;

namespace CommunityServer.Components
{
    public class MultipleFileUploadCleanupJob : Valbeto.Tasks.ITask
    {
        public MultipleFileUploadCleanupJob() {}

        private DateTime	lastRun = DateTime.MinValue;
        
        public void Execute(XmlNode node)
        {
            // The expiresAfterHours attribute sets both the run interval and the age passed to
            // ExpireUploadContexts; a missing or unparsable value falls back to 2.
            XmlAttribute hoursXml = node.Attributes["expiresAfterHours"];
            int expiresAfterHours = 2;
            if(hoursXml != null)
            {
                try
                {
                    expiresAfterHours = Int32.Parse(hoursXml.Value);
                }
                catch
                {
                    expiresAfterHours = 2;
                }
            }
            // lastRun starts at DateTime.MinValue, so the first Execute always expires contexts.
            if(DateTime.Now.Subtract(lastRun).TotalHours > expiresAfterHours)
            {
                MultipleUploadFileManager.ExpireUploadContexts(expiresAfterHours);
                lastRun = DateTime.Now;
            }
        }
    }
}
