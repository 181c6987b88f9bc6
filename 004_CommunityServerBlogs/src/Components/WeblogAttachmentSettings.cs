using System.Xml.Serialization;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Summary description for WeblogAttachmentSettings.
	/// </summary>
	[XmlRoot("AttachmentSettings")]
	public class WeblogAttachmentSettings : AttachmentSettings
	{

	}
}
