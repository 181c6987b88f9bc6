/*
 * Signature for handlers that receive thread status changes through ThreadStatusEventArgs.
 */
namespace CommunityServer.Discussions.Components
{
	#region ThreadStatusEventHandler 

	public delegate void ThreadStatusEventHandler(object sender, ThreadStatusEventArgs e);

	#endregion
}
