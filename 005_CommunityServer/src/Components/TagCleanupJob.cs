/*
 * Scheduled task that removes unused tags for each application type named in the comma-separated
 * applications attribute, or for forums alone when the attribute is absent.
 */
using System;
using Valbeto.Tasks;
using System.Xml;
using System.Collections;

namespace CommunityServer.Components
{
	/// <summary>
	/// Job that removes invalid tags from the system
	/// </summary>
	public class TagCleanupJob : ITask
	{
		public TagCleanupJob()
		{
		}

		public void Execute(XmlNode node)
		{
			XmlAttribute applicationsAttribute = node.Attributes["applications"];
			ArrayList applications = new ArrayList();

			if (applicationsAttribute != null)
			{
				string[] applicationsStr = applicationsAttribute.Value.Split(',');
				foreach (string application in applicationsStr)
				{
					try 
					{
						// Names match case-insensitively and unknown ones are skipped, so
						// Forum,Bogus cleans forums only and a list of only unknown names cleans
						// nothing.
						applications.Add((ApplicationType)Enum.Parse(typeof(ApplicationType), application, true));
					}
					catch
					{
						// ignore
					}
				}
			}
			else
			{
				applications.Add(ApplicationType.Forum);
			}
					
			foreach (ApplicationType appType in applications)
			{
				Tags.RemoveUnusedTags(appType);
			}
		}	
	}
}
