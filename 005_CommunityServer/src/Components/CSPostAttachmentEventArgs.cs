namespace CommunityServer.Components
{
	/// <summary>
	/// Arguments of the post attachment events, with the post the attachment belongs to.
	/// </summary>
	public class CSPostAttachmentEventArgs : CSEventArgs
	{
		private Post post;

		public CSPostAttachmentEventArgs(Post post, ObjectState state, ApplicationType applicationType) : base(state, applicationType)
		{
			this.post = post;
		}

		public Post Post
		{
			get { return post; }
		}
	}
}
