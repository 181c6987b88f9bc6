using Valbeto.Tasks;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Scheduled task entry point whose Execute has an empty body.
	/// </summary>
	public class ForumsPurgeJob : ITask
	{	
		public void Execute(XmlNode node)
		{
			
		}
	}
}
