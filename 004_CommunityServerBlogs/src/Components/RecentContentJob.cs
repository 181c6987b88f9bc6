using System.Xml;
using Valbeto.Tasks;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
  /// <summary>
  /// This job runs the Weblogs.UpdateRecentContent method on all weblogs.
  /// </summary>
  public class RecentContentJob : ITask
  {
    public RecentContentJob()
    {
    }

    public void Execute(XmlNode node)
    {
      SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(Weblogs.UpdateRecentContent));
    }

  }
}
