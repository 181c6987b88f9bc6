/*
 * A task whose Execute ignores its XML node and, for each settings ID the site settings manager
 * iterates, optimizes that site's search index.
 */
using System.Xml;
using CommunityServer.Components;
using Valbeto.Tasks;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Summary description for SearchOptimizer.
	/// </summary>
	public class SearchOptimizer : ITask
	{
		public SearchOptimizer()
		{
		}

		#region ITask Members

		public void Execute(XmlNode node)
		{
			SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(ExecuteOptomization));
		}
		
		private void ExecuteOptomization(int settingsID)
		{
			// A new IndexServer is created per settings ID, so none is shared between sites.
			IndexServer indexServer = new IndexServer();

			indexServer.Optimize(settingsID);
		}
		#endregion
	}
}
