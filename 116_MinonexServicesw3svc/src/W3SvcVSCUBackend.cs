/*
 * User-level backend wrapper that adds only a public Config field, which this class never assigns,
 * to its base class.
 */
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.w3svc
{
  public class W3SvcVSCUBackend : VirtualServiceComponentUserBackendWrapper
  {
    public W3SvcVSCUConfig Config;
    
    public W3SvcVSCUBackend()
      : base() {
    }
  }
}
