/*
 * Base page for site-admin DNS pages: it creates a single DNSVSCBackend on the first read of
 * VSCBackend and returns that same instance afterwards, so the record editing and listing pages
 * share it across all their backend calls.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.siteadmin;
using Minonex.Lib;
using Minonex.Lib.Boss;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.DNS
{
    public class DNSOrgAdminPage : VirtualServiceComponentOrgAdminPage
    {
        private DNSVSCBackend _VSCBackend = null;
        protected  virtual DNSVSCBackend VSCBackend {
            get {
                if(_VSCBackend==null)
                {
                    _VSCBackend = new DNSVSCBackend();
                }
                return _VSCBackend;
            }
        }
    }

}
