/*
 * Backend wrapper that fetches Webalizer details through the base Invoke call. Each method invokes
 * a named operation with no arguments, casts the result to an EDictionary and reads a single
 * string entry, url or user.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.Webalizer
{
    public class WebalizerVSCBackend : VirtualServiceComponentBackendWrapper
 	{
        public WebalizerVSCBackend() : base()
        {
		}

        public String GetWebalizerUrl()
        {
            String url = null;
            try
            {
                // A result that is not an EDictionary, or an entry that is not a string, raises a
                // cast exception, which is rethrown to the caller.
                EDictionary Returndata = (EDictionary)Invoke("GetWebalizerUrl",null);
                url = (String)Returndata["url"];
            }
            catch (Exception e)
            {
                throw e;
            }
            return url;
        }

        public String GetWebalizerUser()
        {
            String user = null;
            try
            {
                EDictionary Returndata = (EDictionary)Invoke("GetWebalizerUser", null);
                user = (String)Returndata["user"];
            }
            catch (Exception e)
            {
                throw e;
            }

            return user;
        }
    }
}
