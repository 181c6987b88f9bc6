/*
 * Ties a wiki to a hub when the hub is created, through the two section-update handlers that Init
 * subscribes. In the pre-update handler, Wiki-MembersCanCreatePages is set to True if the hub has
 * no value for it. In the post-update handler, an enabled wiki is added that is named after the
 * hub and has a fresh GUID as its application key.
 */
using System;

using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Wikis.Components;

using System.Xml;

namespace CommunityServer.Wikis.Components
{
  public class CreateHubWikiModule : ICSModule
	{
    #region ICSModule Members

    public void Init(CSApplication csa, XmlNode node)
    {
      csa.PostSectionUpdate += new CSSectionEventHandler(csa_PostSectionUpdate);
      csa.PreSectionUpdate += new CSSectionEventHandler(csa_PreSectionUpdate);
    }

    #endregion

    public static void csa_PreSectionUpdate(Section section, CSEventArgs e)
    {
      // Both handlers act only when a Hub section of the Hub application is being created. Updates
      // and other section types pass through untouched.
      if (e.ApplicationType != ApplicationType.Hub || e.State != ObjectState.Create || !(section is Hub))
        return;

      Hub hub = section as Hub;

      if (string.IsNullOrEmpty(hub.GetExtendedAttribute("Wiki-MembersCanCreatePages")))
      {
        hub.SetExtendedAttribute("Wiki-MembersCanCreatePages", bool.TrueString);
      }
    }

    public static void csa_PostSectionUpdate(Section section, CSEventArgs e)
    {
      if (e.ApplicationType != ApplicationType.Hub || e.State != ObjectState.Create || !(section is Hub))
        return;

      Hub hub = section as Hub;

      Wikis.AddWiki(new Wiki()
      {
        ApplicationKey = Guid.NewGuid().ToString(),
        Name = hub.Name,
        Enabled = true,
        Hub = hub
      });
    }
  }
}
