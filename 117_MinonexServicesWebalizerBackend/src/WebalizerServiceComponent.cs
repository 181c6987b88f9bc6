using System.Runtime.Remoting;
// using Minonex.IIS; (nothing of it is used here)
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
// using MinonexInterfaces; (nothing of it is used here)
using MinonexBackendLib;


namespace Minonex.Services.Webalizer.Backend {
    /// <summary>
    /// Component for the traffic statistics service; the constructor only passes the data to the
    /// base class and keeps nothing from the service argument.
    /// </summary>
    public class WebalizerServiceComponent : ServiceComponent {
        public WebalizerServiceComponent(ServiceComponentData data, IService service) : base(data) {
            return;
        }
    }
}
