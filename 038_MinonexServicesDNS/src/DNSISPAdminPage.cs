/*
 * Base page for ISP-admin DNS pages: it creates one DNSSCIBackend on the first read of SCIBackend
 * and returns that same instance afterwards, so every call a derived page makes shares it.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.Boss;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.ispadmin;

namespace Minonex.Services.DNS
{
    public class DNSISPAdminPage : ServiceComponentPage
    {
        private DNSSCIBackend _SCIBackend = null;

        protected  virtual DNSSCIBackend SCIBackend {
            get {
                if(_SCIBackend==null)
                {
                    _SCIBackend = new DNSSCIBackend();
                }
                return _SCIBackend;
            }
        }
    }

}
