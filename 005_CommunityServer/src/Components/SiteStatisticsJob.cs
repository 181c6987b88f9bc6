namespace CommunityServer.Components
{
	using Valbeto.Tasks;
	using System.Xml;

	/// <summary>
	/// Job that generates statistics about Site growth, engagement, etc over time
	/// </summary>
	public class SiteStatisticsJob : ITask
	{
		public SiteStatisticsJob()
		{
		}

		/// <summary>
		/// Uses 1 when the node, the "hours" attribute or its integer value is missing or invalid.
		/// </summary>
		public void Execute(XmlNode node)
		{
			int hoursInPreviousMonths = 1;

			if (node != null && node.Attributes["hours"] != null)
			{
				XmlAttribute hoursInPreviousMonthAttribute = node.Attributes["hours"];
				if (hoursInPreviousMonthAttribute != null)
				{
					try
					{
						hoursInPreviousMonths = int.Parse(hoursInPreviousMonthAttribute.Value);
					}
					catch
					{
						// ignore
					}
				}
				
			}

			SiteStatistics.CalculateSiteStatistics(hoursInPreviousMonths);
		}
	}
}
