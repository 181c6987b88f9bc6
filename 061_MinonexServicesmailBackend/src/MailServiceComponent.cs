/*
 * Declares a service component that adds no members beyond its base class.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.mail.Backend
{
	public class MailServiceComponent : ServiceComponent
	{
		/// <summary>
		/// Only the component data is passed on to the base constructor.
		/// </summary>
		public MailServiceComponent(ServiceComponentData data, IService service)
			: base(data)
		{ }
	}
}
