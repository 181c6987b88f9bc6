using System.Xml;
using Valbeto.Tasks;

namespace CommunityServer.Components
{
	/// <summary>
	/// Scheduled task: saves the queued referrals.
	/// </summary>
	public class ReferralsJob : ITask
	{
		public void Execute(XmlNode node)
		{
			Referrals.SaveQueue();
		}
	}
}
