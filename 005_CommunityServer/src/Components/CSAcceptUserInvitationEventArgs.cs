namespace CommunityServer.Components
{
	/// <summary>
	/// Arguments of the event raised when a user accepts an invitation: the user who accepted.
	/// </summary>
	public class CSAcceptUserInvitationEventArgs : CSEventArgs
	{
		private User user;

		public CSAcceptUserInvitationEventArgs(User user) : base(ObjectState.Update)
		{
			this.user = user;
		}

		public User User
		{
			get { return user; }
		}
	}
}
