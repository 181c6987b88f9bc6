using System.Xml.Serialization;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// The forums' AttachmentSettings element of communityserver.config (allowed extensions; the base
	/// class sends a post's attachment to the browser).
	/// </summary>
	[XmlRoot("AttachmentSettings")]
	public class ForumAttachmentSettings : AttachmentSettings
	{
		/// <summary>
		/// Largest upload in kB (the forums' maxAttachmentSize); 0 = no limit.
		/// </summary>
		[XmlIgnore]
		public int MaxAttachmentSize
		{
			get { return ForumConfiguration.Instance().MaxAttachmentSize; }
		}
	}
}
