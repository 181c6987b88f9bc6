/*
 * Implements ITask; Execute ignores the XML node and saves the queued visitor counts through
 * Visitors.Instance.
 */
using System.Xml;
using Valbeto.Tasks;
using CommunityServer.Reporting;

namespace CommunityServer.Reporting
{
    public class VisitorsJob : ITask
	{
		public VisitorsJob()
		{
		}

        public void Execute(XmlNode node) {
            Visitors.Instance.SaveQueue();
        }
	}
}
