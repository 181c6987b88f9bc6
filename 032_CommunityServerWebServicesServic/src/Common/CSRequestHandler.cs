/*
 * Checks the API-key credentials that the base REST handler parsed from the request headers
 * against the stored user and key list. On success it installs the resolved user as the current
 * CSContext user. The base class calls AuthenticateUser while parsing each request and stores the
 * result in IsAuthenticated, so the service methods of derived classes see that user.
 * Impersonation is honoured only when the key owner is an administrator; in that case the
 * impersonated account, not the owner, becomes the current user.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Common.Rest;
using CommunityServer.WebServices.Services.Common.Rest;

namespace CommunityServer.WebServices.Services.Common
{
    public abstract class CSRequestHandler : RequestHandler
    {
        protected override bool AuthenticateUser(RequestInfo ri)
        {
            if (ri.User == null)
                return false;

            // Only API-key users are checked here; any other user type, such as a plain-text user,
            // returns false.
            if (ri.User is ApiKeyServiceUser)
            {
                ApiKeyServiceUser apiKeyUser = ri.User as ApiKeyServiceUser;

                if (apiKeyUser == null)
                    throw new NullReferenceException();

                User user = Users.GetUser(apiKeyUser.Username);

                if (user == null)
                    return false;

                if (!RestConfiguration.CanAccessRest(user))
                    return false;

                List<ApiKey> keys = ApiKeys.GetApiKeys(user.UserID, false);
                // Key values are compared exactly. The first key whose value matches decides the
                // outcome, so a matching key that is disabled returns false without looking at
                // later keys.
                foreach (ApiKey key in keys)
                {
                    if (key.Value == apiKeyUser.ApiKey)
                    {
                        if (key.Enabled)
                        {
                            if (ri.User is ImpersonatedApiKeyServiceUser)
                            {
                                if (!user.IsAdministrator)
                                    return false;

                                ImpersonatedApiKeyServiceUser impUser = (ImpersonatedApiKeyServiceUser)ri.User;
                                User impersonatedUser = Users.GetUser(impUser.ImpersonatedUsername);
                                if (impersonatedUser == null)
                                    return false;
                                // The impersonated account replaces the caller for the rest of the
                                // request, so permission checks in the service methods apply to
                                // that account.
                                CSContext.Current.User = impersonatedUser;
                            }
                            else
                                CSContext.Current.User = user;
                            return true;
                        }
                        return false;
                    }
                }

                return false;
            }
            return false;
        }
    }
}
