/*
 * Scheduled task that deletes old event log entries. The age limit comes from an optional "days"
 * attribute on the task's XML node and defaults to 2 days.
 */
using System;
using System.Xml;
using Valbeto.Tasks;

namespace CommunityServer.Components
{
	public class EventLogJob : ITask
	{
		public void Execute(System.Xml.XmlNode node)
		{
			try
			{
				int days = 2;
				

				XmlAttribute nameAttrib =  node.Attributes["days"];

				if (nameAttrib != null)
				{
					// For example, days="7" sets the cutoff to seven days before now.
					days = int.Parse(nameAttrib.Value);
				}

				DateTime lastAllowedEvent = DateTime.Now.AddDays(-1 * days);
				EventLogs.Clear(lastAllowedEvent);

			}
			catch (Exception ex)
			{
				// A failure, such as a non-numeric days value, is logged instead of being thrown
				// out of the task runner.
				CSException cse = new CSException(CSExceptionType.UnknownError, "EventJob", ex);
				cse.Log(1000);
			}
		}
	}
}
