/*
 * Keeps the base attachment settings as they are and gives them the XML root element name
 * AttachmentSettings.
 */
using System.Xml.Serialization;
using CommunityServer.Configuration;

namespace CommunityServer.MediaGalleries.Components
{
	[XmlRoot("AttachmentSettings")]
	public class MediaGalleryAttachmentSettings : CommunityServer.Configuration.AttachmentSettings
	{
		public MediaGalleryAttachmentSettings()
			: base()
		{
		}
	}
}
