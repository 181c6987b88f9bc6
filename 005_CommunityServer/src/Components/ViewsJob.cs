/*
 * A task whose every run calls Views.SaveQueue; the XML node it receives is unused.
 */
using System.Xml;
using CommunityServer.Configuration;
using CommunityServer.Components;
using Valbeto.Tasks;

namespace CommunityServer.Components
{
	public class ViewsJob : ITask
	{
		public ViewsJob()
		{ }

		public void Execute(XmlNode node)
		{
			Views.SaveQueue();
		}
	}
}
