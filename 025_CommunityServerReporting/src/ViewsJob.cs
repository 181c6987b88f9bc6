/*
 * Implements ITask; when run, Execute ignores the XML node and calls Views.SaveQueue.
 */
using System.Xml;
using Valbeto.Tasks;
using CommunityServer.Reporting;
using CommunityServer.Components;


namespace CommunityServer.Reporting
{
    public class ViewsJob : ITask
	{
		public ViewsJob()
		{
		}

        public void Execute(XmlNode node)
        {
            Views.SaveQueue();
        }
	}
}
