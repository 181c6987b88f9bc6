/*
 * Base page for Webalizer admin pages. It creates one WebalizerVSCBackend the first time
 * VSCBackend is read and reuses it for the lifetime of the page object; subclasses may override
 * the property.
 */
using Minonex;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin ;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.Webalizer
{
    public class WebalizerOrgAdminPage : VirtualServiceComponentOrgAdminPage
    {
        private WebalizerVSCBackend    _VSCBackend;
        protected virtual WebalizerVSCBackend VSCBackend 
        {
            get
            {
                if (_VSCBackend == null)
                {
                    _VSCBackend = new WebalizerVSCBackend();
                }
                return _VSCBackend;
            }
        }
    }
}
