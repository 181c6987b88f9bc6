/*
 * REST service that reads and updates site settings and reads activity messages. RequestHandler
 * finds its methods through their RestMethod attributes. They act on CSContext.Current, whose user
 * was set by CSRequestHandler during authentication. Settings are converted in both directions by
 * the Settings helper, and messages by MessagesFactory.
 */
using System;
using System.Web;
using System.Net;
using System.Xml.Serialization;

using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Site;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Site;
using CommunityServer.Components;
using CommunityServer.Messages;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Site
{
    /// <summary>
    /// Exposes the site settings and activity messages
    /// </summary>
    public class CSSiteService : CSRequestHandler
    {
        [RestMethod("settings", RequestType.Get, true)]
        public virtual ResourceResponse SettingsGet(RequestInfo ri)
        {
            // Administrators only; the user checked is the one CSRequestHandler placed in the
            // context, which may be an impersonated account.
            if (!CSContext.Current.User.IsAdministrator)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get membership settings denied.");

            ResourceResponse response = new ResourceResponse();
            response.Body = Settings.GetSettings(CSContext.Current.SiteSettings);
            return response;
        }

        [RestMethod("settings", RequestType.Post, true)]
        public virtual ResourceResponse SettingsPost(RequestInfo ri)
        {

            // The body is deserialized before the permission check, so a malformed body returns
            // 400 even for non-administrators.
            SettingsSerialized settings = Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(SettingsSerialized)) as SettingsSerialized;

            if (settings == null)
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid settings.");

            if (!CSContext.Current.User.IsAdministrator)
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to change settings denied.");

            SiteSettings siteSettings = CSContext.Current.SiteSettings;

            siteSettings = Settings.PopulateSiteSettingsFromSettings(siteSettings, settings);

            // After saving, the settings are fetched again with the reload flag and put into the
            // context. The response therefore reflects what was stored, not the posted object.
            SiteSettingsManager.Save(siteSettings);

            // Force the settings to be reloaded
            siteSettings = SiteSettingsManager.GetSiteSettings(siteSettings.ApplicationName, true);

            CSContext.Current.SiteSettings = siteSettings;
            settings = Settings.GetSettings(siteSettings);

            ResourceResponse response = new ResourceResponse();
            response.Body = settings;
            return response;
        }

        [RestMethod("activitymessages", RequestType.Get)]
        public ResourceResponse MessagesGet(RequestInfo ri)
        {
            ResourceResponse result = new ResourceResponse();

            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                // The first option is taken as the message GUID. Text that is not a GUID makes the
                // Guid constructor throw, which ProcessRequest turns into a 500.
                Guid messageId = new Guid(ri.QueryOptions[0]);

                ActivityMessage message = Messaging.GetActivityMessage(messageId);

                if (message == null)
                    return ErrorObjectNotFound;

                result.Body = MessagesFactory.GetActivityMessage((MessageBase)message);
                return result;
            }
            // Otherwise all options go to MessagesFactory.GetActivityMessages, and its result
            // becomes the body.
            result.Body = MessagesFactory.GetActivityMessages(ri.QueryOptions);
            return result;
        }


        protected override string WriteHelp(HttpContext context)
        {
            // Replaces the base help text shown when no method matches.
            return "<h1>Welcome to the Settings Rest API</h1>";
        }
    }
}
