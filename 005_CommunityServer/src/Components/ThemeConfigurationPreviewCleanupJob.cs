/*
 * Scheduled task that expires theme configuration previews older than the expiresAfterHours
 * attribute, using 2 hours when the attribute is missing or not a whole number.
 */
namespace CommunityServer.Components
{
	using Valbeto.Tasks;
	using System.Xml;

	/// <summary>
	/// Task that cleans up abandoned theme configuration previews
	/// </summary>
	public class ThemeConfigurationPreviewCleanupJob : ITask
	{
		public ThemeConfigurationPreviewCleanupJob()
		{
		}

		public void Execute(XmlNode node)
		{
			XmlAttribute expiresAfterHoursAttribute = node.Attributes["expiresAfterHours"];
			int expiresAfterHours = 2;
			
			if (expiresAfterHoursAttribute != null)
			{
				try { expiresAfterHours = int.Parse(expiresAfterHoursAttribute.Value); }
				catch { expiresAfterHours = 2; }
			}

			// The parsed hour count is passed on as is, including zero or negative values.
			ThemeConfigurationDatas.ExpirePreviews(expiresAfterHours);
		}
	}
}
