/*
 * Scheduled task that ignores its configuration node and calls TemporaryUserTokens.Expire on each
 * run.
 */
using System.Xml;
using Valbeto.Tasks;

namespace CommunityServer.Components
{
	public class TemporaryUserTokenExpirationTask : ITask
	{
		public TemporaryUserTokenExpirationTask()
		{
		}

		public void Execute(XmlNode node)
		{
            TemporaryUserTokens.Expire();
		}
	}
}
