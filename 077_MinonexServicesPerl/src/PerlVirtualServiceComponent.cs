/*
 * Describes the Perl virtual service component to the service frontend: it reports the shared Perl
 * ServiceComponentID, an icon and one quota object, and returns null for its forms, pages and
 * shortcuts.
 */
namespace Minonex.Services.Perl
{
	using Minonex.WVH.ServiceFrontendPlugin;

		public class PerlVirtualServiceComponent : VirtualServiceComponent
	{
		public PerlVSCConfig Config;
		
		public PerlVirtualServiceComponent()
		{ }

		public override Minonex.WVH.ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}
		
		public override ServiceComponentForm CreateForm()
		{
			return null;
		}

		public override ServiceComponentForm EditForm()
		{
			return null;
		}

		public override ServiceComponentForm OverviewForm()
		{
			return null;
		}

		public override string EditPage
		{
			get
			{
				return null;
			}
		}

		public override string OverviewPage
		{
			get
			{
				return null;
			}
		}

		public override string Icon
		{
			get
			{
				return "Perl.gif";
			}
		}

		public override Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[] Shortcuts
		{
			get
			{
				return null;
			}
		}

		public override Minonex.WVH.ServiceFrontendPlugin.QuotaObject[] QuotaObjects
		{
			get
			{
				// The array holds exactly one entry, built from two fixed GUID strings and the
				// value 1000 passed to the QuotaObject constructor as given.
				Minonex.WVH.ServiceFrontendPlugin.QuotaObject[] qos = new Minonex.WVH.ServiceFrontendPlugin.QuotaObject[1];

				qos[0] = new Minonex.WVH.ServiceFrontendPlugin.QuotaObject
					("A053B184-325C-4f0b-9F45-0A3E095667CE",
					"4AC7312E-2E36-4171-8EB1-AAE400AF96B1", 1000);
				
				// A new array is built on every read, so a caller that changes it does not affect
				// later reads.
				return qos;
			}
		}
	}
}
