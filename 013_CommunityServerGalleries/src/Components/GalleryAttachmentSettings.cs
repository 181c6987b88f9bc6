using System.IO;
using System.Xml.Serialization;
using CommunityServer.Configuration;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Where the galleries keep their original pictures ("AttachmentSettings" of the Gallery
	/// section): in the data store and, by default, also under ~/photos/storage.
	/// </summary>
	[XmlRoot("AttachmentSettings")]
	public class GalleryAttachmentSettings : AttachmentSettings
	{
		public GalleryAttachmentSettings()
		{
			EnableFileSystemStorage = true;
			FileSystemStorageLocation = "~/photos/storage";
			Extensions = "gif,jpg,jpeg,png,bmp";
		}

		/// <summary>
		/// Deletes a section's files stored under the older names, which start with the section
		/// ("{section}.{file}") instead of the site.
		/// </summary>
		public void LegacyClearStorage(int sectionID)
		{
			DirectoryInfo dir = new DirectoryInfo(CalculateFileSystemStorageLocation());
			if (!dir.Exists)
				return;
			foreach (FileInfo fi in dir.GetFiles(sectionID + ".*"))
				fi.Delete();
		}
	}
}
