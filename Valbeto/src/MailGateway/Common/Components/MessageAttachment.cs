using System;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>An attachment of a received message as the mail gateway hands it over.</summary>
    [Serializable]
    public class MessageAttachment
    {
        private string fileName;
        private string contentType;
        private string contentID;
        private byte[] fileContents;

        public MessageAttachment() { }

        public MessageAttachment(string fileName, string contentType, byte[] fileContents)
        {
            this.fileName = fileName;
            this.contentType = contentType;
            this.fileContents = fileContents;
        }

        public string FileName { get { return fileName; } set { fileName = value; } }
        public string ContentType { get { return contentType; } set { contentType = value; } }
        public string ContentID { get { return contentID; } set { contentID = value; } }
        public byte[] FileContents { get { return fileContents; } set { fileContents = value; } }
    }

    /// <summary>
    /// Where a stored attachment can be had again: the key of its store (or of the temporary
    /// upload), its file name and size; it travels with a queued message instead of the bytes.
    /// </summary>
    [Serializable]
    public class MessageAttachmentHandle
    {
        private string key;
        private string name;
        private long length;
        private string contentID;
        private string contentType;

        public MessageAttachmentHandle() { }

        public MessageAttachmentHandle(string key, string name, long length)
        {
            this.key = key;
            this.name = name;
            this.length = length;
        }

        public string Key { get { return key; } set { key = value; } }
        public string Name { get { return name; } set { name = value; } }
        public long Length { get { return length; } set { length = value; } }
        public string ContentID { get { return contentID; } set { contentID = value; } }
        public string ContentType { get { return contentType; } set { contentType = value; } }
    }
}
