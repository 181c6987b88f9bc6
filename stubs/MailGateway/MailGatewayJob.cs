// Stands in for the mail gateway service's calls to a site: run by the site's task manager, it loads the site's
// mail room modules (CommunityServer/MailRoom/modules of communityserver.config) once, then for each site, in that
// site's context, collects its mail with MailGatewayService. The task's securityCode attribute is the code the
// gateway presents (the site's MailGatewaySecurityCode must match it).
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;
using Valbeto.Tasks;

namespace Valbeto.MailGateway
{
    public class MailGatewayJob : ITask
    {
        private static readonly object locker = new object();
        private static bool modulesLoaded;
        private string securityCode;

        public void Execute(XmlNode node)
        {
            lock (locker)
            {
                if (!modulesLoaded)
                    MailRoomApplication.Instance().LoadModules(CSConfiguration.GetConfig().GetConfigSection("CommunityServer/MailRoom/modules"));
                modulesLoaded = true;
            }
            XmlAttribute code = node.Attributes["securityCode"];
            securityCode = code == null ? string.Empty : code.Value;
            SiteSettingsManager.IterateSiteSettings(CollectSite);
        }

        private void CollectSite(int settingsID)
        {
            CSContext.Create(settingsID);
            try
            {
                ProcessingResult result = new MailGatewayService().Collect(MailRoomApplication.Instance(), new SecurityToken(securityCode));
                if (result.Exception != null)
                    new CSException(CSExceptionType.UnknownError, "Mail gateway: " + result.Exception.Message, result.Exception).Log(settingsID);
            }
            finally
            {
                CSContext.Unload();
            }
        }
    }
}
