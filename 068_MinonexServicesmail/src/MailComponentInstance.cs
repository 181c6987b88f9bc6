/*
 * Describes a mail component instance to the plugin host. It reports the shared component ID and
 * the mail icon, and returns null for shortcuts, overview page and edit page.
 */
namespace Minonex.Services.mail
{
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin; 
	using Minonex.WVH.ServiceFrontendPlugin.Fields;
	using Minonex.CP.Lib;

	public class MailComponentInstance : ServiceComponentInstance 
	{
		public MailComponentInstance()
		{
		}

		public override ServiceComponentID PluginID 
		{ 
			get { return CommonDefinitions.ServiceComponentID; }
		}

		public override ShortcutLink[] Shortcuts 
		{ 
                        get { return null; }
		}

		public override string Icon
		{ 
			get { return "mail.gif"; }
		}

		public override string OverviewPage
		{ 
			get { return null; }
		}

		public override string EditPage 
		{ 
			get { return null; }
		}

	}
}
