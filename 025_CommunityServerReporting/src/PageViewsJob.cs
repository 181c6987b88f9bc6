using System.Xml;
using Valbeto.Tasks;

namespace CommunityServer.Reporting
{
	/// <summary>
	/// Scheduled task that saves the queued page views.
	/// </summary>
	public class PageViewsJob : ITask
	{
	    public PageViewsJob()
		{
		}
	
        /// <summary>
        /// The node argument is ignored; each run saves whatever page views are queued at that
        /// moment.
        /// </summary>
        public void Execute(XmlNode node)
		{
            PageViews.Instance.SaveQueue();
		}
	}
}
