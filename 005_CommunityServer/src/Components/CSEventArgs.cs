using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// What happens to the object of an event (create, update, delete ...) and in which application.
	/// </summary>
	public class CSEventArgs : EventArgs
	{
		private ObjectState state = ObjectState.None;
		private ApplicationType applicationType = ApplicationType.Unknown;

		public CSEventArgs()
		{
		}

		public CSEventArgs(ObjectState state)
		{
			this.state = state;
		}

		public CSEventArgs(ObjectState state, ApplicationType applicationType)
		{
			this.state = state;
			this.applicationType = applicationType;
		}

		public ObjectState State
		{
			get { return state; }
		}

		public ApplicationType ApplicationType
		{
			get { return applicationType; }
		}
	}
}
