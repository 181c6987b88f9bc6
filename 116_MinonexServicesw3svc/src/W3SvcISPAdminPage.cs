/*
 * Gives ISP-admin pages lazily created W3SvcSCIBackend and W3SvcSCBackend instances. Each is built
 * once per page object, reused on later accesses, and reached through virtual properties that
 * derived pages may override.
 */
using Minonex.CP.ispadmin;
using System;
using System.Web.UI;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Microsoft.Win32;

namespace Minonex.Services.w3svc
{
  public class W3SvcISPAdminPage : ServiceComponentInstancePage
  {
    
    protected virtual W3SvcSCIBackend SCIBackend {
      get {
        if (_SCIBackend == null)
        {
          _SCIBackend = new W3SvcSCIBackend();
        }
        // The instance stays cached, but every access throws while its Config is null, so callers
        // never receive an unconfigured backend.
        if (_SCIBackend.Config == null)
        {
            throw new System.Exception(_("MSGID_WVH_128EAD2C"));
        }
        return (_SCIBackend);
      }
    }

    protected virtual W3SvcSCBackend SCBackend
    {
        get
        {
            if (_SCBackend == null)
            {
                _SCBackend = new W3SvcSCBackend();
            }
            return (_SCBackend);
        }
    }

    private W3SvcSCIBackend _SCIBackend;
    private W3SvcSCBackend _SCBackend;
  }
}
