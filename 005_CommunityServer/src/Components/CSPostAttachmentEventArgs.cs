using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// Arguments of the post attachment events, with the post the attachment belongs to and, before
	/// an upload is stored, its content, which a handler may replace (e.g. with a resized image).
	/// </summary>
	public class CSPostAttachmentEventArgs : CSEventArgs
	{
		private Post post;

		public CSPostAttachmentEventArgs(Post post, ObjectState state, ApplicationType applicationType) : base(state, applicationType)
		{
			this.post = post;
		}

		public CSPostAttachmentEventArgs(Post post, Stream contentStream, ObjectState state, ApplicationType applicationType) : this(post, state, applicationType)
		{
			ContentStream = contentStream;
		}

		public Post Post
		{
			get { return post; }
		}

		/// <summary>
		/// The uploaded content (null for remote attachments and after the upload is stored).
		/// </summary>
		public Stream ContentStream { get; set; }
	}
}
