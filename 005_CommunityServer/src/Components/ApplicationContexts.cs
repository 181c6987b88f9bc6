using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The application contexts of one CSContext, one per application type, created on first
	/// use from the application's CSApplicationData.
	/// </summary>
	public class ApplicationContexts
	{
		private readonly CSContext csContext;
		private readonly Dictionary<ApplicationType, IApplicationContext> contexts = new Dictionary<ApplicationType, IApplicationContext>();

		public ApplicationContexts(CSContext csContext)
		{
			this.csContext = csContext;
		}

		/// <summary>
		/// The context of the application, or null when the application is not registered.
		/// </summary>
		public IApplicationContext this[ApplicationType applicationType]
		{
			get
			{
				IApplicationContext context;
				if (!contexts.TryGetValue(applicationType, out context))
				{
					CSApplicationData application = ApplicationSet.Data(applicationType);
					context = application == null ? null : application.GetApplicationContext(csContext);
					contexts[applicationType] = context;
				}
				return context;
			}
		}
	}
}
