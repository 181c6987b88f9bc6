/*
 * Script tag whose Src is rewritten on assignment into a hub theme URL. When a current hub exists,
 * its SectionID is added as a URL modification.
 */
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
    public class ThemeScript : Script
    {
        public override string Src
        {
            get { return base.Src; }
            set
            {
                base.Src = HubControlUtility.Instance().ResolveHubThemeUrl(value);

                // Without a current hub, the resolved theme URL is kept as it is.
                var hub = HubControlUtility.Instance().GetCurrentHub(this);
                if (hub != null)
                    base.Src = HubControlUtility.Instance().ApplyUrlModification(base.Src, "SectionID=" + hub.SectionID, string.Empty);
            }
        }
    }
}
