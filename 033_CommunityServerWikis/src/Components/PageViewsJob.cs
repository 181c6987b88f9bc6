using System.Web;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// The Job to be executed in task scheduler.
    /// </summary>
    public class PageViewsJob : Valbeto.Tasks.ITask
    {
        public PageViewsJob() { }

        /// <summary>
        /// Called by the scheduler; the node's settings are not used.
        /// </summary>
        public void Execute(System.Xml.XmlNode node)
        {
			WikiPageViews.Instance.SavePageViews();
        }
    }
}
