/*
 * Base for organisation-admin pages: VSCBackend creates one W3SvcVSCBackend per page on first use
 * and reuses it afterwards.
 */
using System;

using Minonex.Lib.WVH;
using Minonex.CP.siteadmin;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.w3svc
{
  
  public class W3svcOrgAdminPage : VirtualServiceComponentOrgAdminPage
  {
    
    protected virtual W3SvcVSCBackend VSCBackend {
      get {
        if (_VSCBackend== null) {
          _VSCBackend = new W3SvcVSCBackend();
        }
        
        // A null Config raises a fixed English message, so every caller of VSCBackend fails until
        // the backend is configured.
        if (_VSCBackend.Config == null) {
          throw new System.Exception("The service is currently disabled. Please contact your Administrator for enabling.");
        }
        return (_VSCBackend);
      }
    }

    private W3SvcVSCBackend _VSCBackend;
  }
}
