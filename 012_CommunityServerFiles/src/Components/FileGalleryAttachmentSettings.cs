using System.Xml.Serialization;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Where the file gallery keeps its files ("AttachmentSettings" of the FileGalleries section):
	/// in the data store and/or under FileSystemStorageLocation; with direct links the web server
	/// hands the stored file out by its path.
	/// </summary>
	[XmlRoot("AttachmentSettings")]
	public class FileGalleryAttachmentSettings : AttachmentSettings
	{
		public FileGalleryAttachmentSettings()
		{
			FileSystemStorageLocation = "~/files/storage";
		}

		/// <summary>
		/// The application path of the stored file of an attachment: the storage location and the
		/// file's stored name ("{site}.{section}.{post}.{file name}").
		/// </summary>
		public string DirectPath(PostAttachment attachment)
		{
			return FileSystemStorageLocation.TrimEnd('/', '\\') + "/" + string.Format("{0}.{1}.{2}.{3}", CSContext.Current.SettingsID, attachment.SectionID, attachment.PostID, MimeMap.Encode(attachment.FileName));
		}
	}
}
