/*
 * Provides a service component instance whose Start, Stop and Refresh overrides and its Update
 * method are empty, so lifecycle calls change nothing beyond the base class's construction.
 */
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH;
using Minonex.Lib.WVH;
// using Minonex.IIS; (nothing of it is used here)
using Minonex.Services.Webalizer.Backend;

namespace Minonex.Services.Webalizer.Backend {
    public class WebalizerServiceComponentInstance : ServiceComponentInstance {
        public WebalizerServiceComponentInstance(Minonex.WVH.ServiceComponentInstanceData data) : base(data) {
        }

	public override void Stop() {}
	public override void Start() {}
	public override void Refresh() {}

	public void Update(VirtualServiceComponentData data) {}
    }
}
