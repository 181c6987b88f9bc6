/*
 * Checks an incoming mail gateway security token against the site settings and reports the outcome
 * through the ref ProcessingResult. Either Init overload subscribes the handler to the
 * application's SecurityTokenValidateEvent, and the handler then runs each time that event is
 * raised.
 */
using System;
using System.Xml;

using CommunityServer.Components;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;
using Valbeto.MailGateway.Common;

using System.Net.Mail;

namespace CommunityServer.MailGateway.MailRoom.Components
{
    public class SecurityTokenValidate : IMailRoomModule
    {


        #region IMailRoomModule Members

        public void Init(MailRoomApplication mra, XmlNode node)
        {
            mra.SecurityTokenValidateEvent += new SecurityTokenEventHandler(OnSecurityTokenValidate);
        }

        public void Init()
        {
            MailRoomApplication.Instance().SecurityTokenValidateEvent += new SecurityTokenEventHandler(OnSecurityTokenValidate);
        }


        #endregion

        #region IMailRoomModule event handlers
        /// <summary>
        /// The checks run in order, so a disabled gateway fails before the key is compared and a
        /// correct key still fails while the gateway is off. Success is set only after both checks
        /// pass.
        /// </summary>
        internal void OnSecurityTokenValidate(SecurityToken sc, ref ProcessingResult result, MGEventArgs e)
        {
            SiteSettings siteSettings = CSContext.Current.SiteSettings;

            if (!siteSettings.EnableMailGateway)
            {
                result = new ProcessingResult(new Exception("Cannot continue with MailGateway Process. MailGateway not enabled in Control Panel Settings"));
                return;
            }

            if (sc.Key != siteSettings.MailGatewaySecurityCode)
            {
                result = new ProcessingResult(new Exception("Cannot continue with MailGateway Process. Invalid Security Key."));
                return;
            }

            result = new ProcessingResult(true);
        }


        #endregion
    }
}
